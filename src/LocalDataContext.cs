/*
 * Holds integer variables by string key for one evaluation context, found by a linear search
 * through a list.
 */
using System.Collections.Generic;
using System.Linq;

public enum VariablesType
{
    Global,
    Local
}

public class LocalDataContext
{
    public LocalDataContext()
    {
        Variables = new List<ContextVariable>();
    }

    public List<ContextVariable> Variables { get; set; }

    /// <summary>
    /// A missing key reads as 0, so an unset variable and one set to 0 look the same.
    /// </summary>
    public int GetValue(string key)
    {
        ContextVariable variable = Variables.FirstOrDefault(x => x.Key == key);
        return variable == null ? 0 : variable.Value;
    }

    /// <summary>
    /// Updates the first entry with the key or appends a new one, so a list filled only through
    /// SetValue never holds a key twice.
    /// </summary>
    public void SetValue(string key, int value)
    {
        ContextVariable variable = Variables.FirstOrDefault(x => x.Key == key);

        if (variable == null)
        {
            Variables.Add(new ContextVariable { Key = key, Value = value });
        }
        else
        {
            variable.Value = value;
        }
    }
}

public class ContextVariable
{
    public string Key { get; set; }

    public int Value { get; set; }
}
