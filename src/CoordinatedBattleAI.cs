/// <summary>
/// A drilled squad: concentrates fire on the enemy already hurt most, and takes cover before it advances.
/// </summary>
public class CoordinatedBattleAI : BasicBattleAI
{
    protected override float Score(Ability ability, AbilityHitDefinition preview)
    {
        float effect = ExpectedEffect(ability, preview);
        if (preview.Positive || effect <= 0f)
        {
            return effect;
        }
        UnitData target = preview.MainHit.Target.Data;
        return effect + (target.MaxHealth - target.Health);
    }

    public override PlayerCommands GetMoveCommand(UnitCombatController unit)
    {
        if (Controller.CanCover(unit))
        {
            return PlayerCommands.GetInCover;
        }
        return base.GetMoveCommand(unit);
    }
}
