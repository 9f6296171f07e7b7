/// <summary>
/// The battle's pause menu: give up the battle or go back to it.
/// </summary>
public class BattleMenuNGUI : BaseInterface
{
    public void OnSurrenderClick()
    {
        StartCoroutine(Close());
        BattleCore.BattleController.UserSurrender();
    }

    public void OnResumeClick()
    {
        StartCoroutine(Close());
    }
}
