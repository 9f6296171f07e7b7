/*
 * Collects the parametrized and runtime value pickers of ability definitions into lists the caller
 * supplies. AbilityBinding passes its chance picker and then its parameter pickers to the
 * ParameterContainer helpers. These helpers append each picker's ParametrizedPickers and
 * RuntimePickers and skip null pickers.
 */
using System.Collections.Generic;

public class AbilityBinding : ParameterContainer
{
    public AbilityBinding()
    {
    }

    public string EffectSystemName { get; set; }
    public ValuePicker EffectsChance { get; set; }
    public List<ValuePicker> Parameters { get; set; }

    public override void ExtractParameters(List<ParameterValuePicker> parametrized, List<RuntimeValuePicker> runtime)
    {
        // The chance picker's entries come first, then those of Parameters in list order, so both
        // output lists keep that order.
        ExtractParameters(EffectsChance, parametrized, runtime);
        ExtractParameters(Parameters, parametrized, runtime);
    }
}

public abstract class ParameterContainer
{
    public abstract void ExtractParameters(List<ParameterValuePicker> parametrized, List<RuntimeValuePicker> runtime);

    protected ParameterContainer()
    {
    }

    protected void ExtractParameters(IEnumerable<ValuePicker> source, List<ParameterValuePicker> parametrized, List<RuntimeValuePicker> runtime)
    {
        foreach (var picker in source)
        {
            ExtractParameters(picker, parametrized, runtime);
        }
    }

    protected void ExtractParameters(ValuePicker source, List<ParameterValuePicker> parametrized, List<RuntimeValuePicker> runtime)
    {
        if (source == null)
        {
            return;
        }
        // Appends rather than replaces, so calling twice with the same lists adds every picker's
        // entries twice.
        parametrized.AddRange(source.ParametrizedPickers);
        runtime.AddRange(source.RuntimePickers);
    }
}
