/*
 * Two attribute classes with no members; they carry no data.
 */
using System;

public class DebugSaveGameValue : Attribute { }

public class DefaultSaveGameValue : Attribute { }
