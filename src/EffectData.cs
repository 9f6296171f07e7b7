using System.Collections.Generic;

public class EffectData : ParameterContainer
{
    public CharacteristicType Characteristic;
    /// <summary>
    /// Действий на какие юниты
    /// </summary>
    public SpreadingType Spreading;
    /// <summary>
    /// Параметер  типа увеличивает или уменьшает (а то и умножает)
    /// </summary>
    public ValuePicker SpreadingParameter;
    public ValuePicker EffectParameter;

    public override void ExtractParameters(
        List<ParameterValuePicker> parametrized,
        List<RuntimeValuePicker> runtime)
    {
        ExtractParameters(SpreadingParameter, parametrized, runtime);
        ExtractParameters(EffectParameter, parametrized, runtime);
    }
}
