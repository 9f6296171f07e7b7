/// <summary>
/// The window over the main target: a tap confirms the ability.
/// </summary>
public class AbilityConirmationPrimary : AbilityConfirmation
{
    protected override string Describe(AbilityHitDefinition definition)
    {
        return DescribeHit(definition);
    }

    public override void OnClick()
    {
        Panel.ConfirmTargeting();
    }
}
