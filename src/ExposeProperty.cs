using System;

/// <summary>
/// Marks a property to show in the inspector. It carries no behaviour.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ExposeProperty : Attribute {
}
