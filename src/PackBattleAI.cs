/// <summary>
/// A pack of beasts: goes for the prey it can take the largest share of life from, and never hides.
/// </summary>
public class PackBattleAI : BasicBattleAI
{
    protected override float Score(Ability ability, AbilityHitDefinition preview)
    {
        float effect = ExpectedEffect(ability, preview);
        if (preview.Positive)
        {
            return effect;
        }
        return effect / UnityEngine.Mathf.Max(1f, preview.MainHit.Target.Data.Health);
    }

    public override PlayerCommands GetMoveCommand(UnitCombatController unit)
    {
        return Controller.CanMoveAtDirection(MoveDirection.Forward, unit) ? PlayerCommands.MoveForward : PlayerCommands.Whait;
    }
}
