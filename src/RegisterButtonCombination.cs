/*
 * Carries a button combination and either a fixed description or a description getter found by
 * reflection, plus an optional permission check. CheckIfButtonCombiAllowed invokes the named
 * non-public instance method on the handler and casts its result to bool. With no AllowMethod,
 * every combination is allowed.
 */
using System;
using System.Reflection;

/// <summary>
/// Attribute that ties a button combination to an input handler or module class; AllowMultiple
/// lets one class carry several combinations.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RegisterButtonCombination : Attribute
{
    /// <summary>
    /// Button codes are kept in the order given to the constructor.
    /// </summary>
    public int[] ButtonCombis;
    public string CombiDescription;
    public string AllowMethod;
    //only used for methods
    public MethodInfo descriptionGetter; 

    public RegisterButtonCombination(string combiDescription, string allowedMethod, params int[] buttonCombis) : base()
    {
        ButtonCombis = buttonCombis;
        CombiDescription = combiDescription;
        AllowMethod = allowedMethod;
    }

    public RegisterButtonCombination(string combiDescription, params int[] buttonCombis)
    {
        ButtonCombis = buttonCombis;
        CombiDescription = combiDescription;
        AllowMethod = String.Empty;
    }

    public RegisterButtonCombination(Type t, string methodName, params int[] buttonCombis)
    {
        ButtonCombis = buttonCombis;
        CombiDescription = String.Empty;
        AllowMethod = String.Empty;
        // GetMethod returns null when the type has no non-public instance method of that name,
        // leaving descriptionGetter null.
        descriptionGetter = t.GetMethod(methodName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance);

    }

    public RegisterButtonCombination(Type t, string methodName, string allowedMethod, params int[] buttonCombis)
    {
        ButtonCombis = buttonCombis;
        CombiDescription = String.Empty;
        AllowMethod = allowedMethod;
        descriptionGetter = t.GetMethod(methodName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance);
    }

    public static bool CheckIfButtonCombiAllowed(RegisterButtonCombination combi, object handler)
    {
        if (!string.IsNullOrEmpty(combi.AllowMethod))
        {
            Type handlerType = handler.GetType();
            // The named method must take no arguments and return bool; a missing method makes
            // InvokeMember throw MissingMethodException.
            return (bool)handlerType.InvokeMember(combi.AllowMethod, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, handler, null);
        }
        return true;
    }
}
