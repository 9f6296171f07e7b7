/*
 * Compares a target value with Parameter × Factor + Term under the chosen sign. It also hands its
 * four value pickers to the ParameterContainer helper for parameter collection.
 */
using System;
using System.Collections.Generic;

public class ConditionDefinition : ParameterContainer
{
    public ConditionSignType Sign { get; set; }
    public ValuePicker Target { get; set; }
    public ValuePicker Parameter { get; set; }
    public ValuePicker Factor { get; set; }
    public ValuePicker Term { get; set; }

    public bool Check()
    {
        float target = Target.Value;
        // For example, Parameter 3, Factor 2 and Term 1 give 7.
        float value = Parameter.Value * Factor.Value + Term.Value;
        switch (Sign)
        {
            case ConditionSignType.Bigger:  return target > value;
            case ConditionSignType.Less:  return target < value;
            case ConditionSignType.BiggerOrEqual: return target >= value;
            case ConditionSignType.LessOrEqual: return target <= value;
            // Equality uses a tolerance of 0.01, so 7.005 counts as equal to 7. A sign that is not
            // listed makes the check pass.
            case ConditionSignType.Equal: return Math.Abs(target - value) < 0.01f;
            case ConditionSignType.Unequal: return Math.Abs(target - value) > 0.01f;
            default: return true;
        }
    }

    public override void ExtractParameters(
        List<ParameterValuePicker> parametrized,
        List<RuntimeValuePicker> runtime)
    {
        ExtractParameters(Target, parametrized, runtime);
        ExtractParameters(Parameter, parametrized, runtime);
        ExtractParameters(Factor, parametrized, runtime);
        ExtractParameters(Term, parametrized, runtime);
    }
}
