/// <summary>
/// The window over a unit the ability also hits: a tap makes it the main target.
/// </summary>
public class AbilityConfirmationSecondary : AbilityConfirmation
{
    protected override string Describe(AbilityHitDefinition definition)
    {
        return "+ " + DescribeHit(definition);
    }

    public override void OnClick()
    {
        Panel.ReassignTargeting(Target);
    }
}
