/*
 * Abstract sheep state that adds a public PlanTarget field for subclasses.
 */
using UnityEngine;

public abstract class TargetState : ISheepState
{
    public PlanTarget target;
}
