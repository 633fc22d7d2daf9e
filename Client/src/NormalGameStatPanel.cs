/// <summary>
/// Adds per-role stats to the normal-mode panel. After the base display, each role entry fills the
/// panel at its role index: 1 sheriff, 2 outlaw, 3 renegade and 4 deputy, with index 0 left empty.
/// </summary>
public class NormalGameStatPanel : DefGameStatPanel
{
    public RoleStatPanel roleStatPanelSheriff;
    public RoleStatPanel roleStatPanelOutlaw;
    public RoleStatPanel roleStatPanelRenegade;
    public RoleStatPanel roleStatPanelDeputy;

    public void SetStats(GameStats.NormalStats stats)
    {
        base.SetStats(stats);
        RoleStatPanel[] roleStatPanels =
            {null, roleStatPanelSheriff, roleStatPanelOutlaw, roleStatPanelRenegade, roleStatPanelDeputy};
        foreach (var roleStats in stats.roles)
            roleStatPanels[roleStats.role].SetData(roleStats.role_count, roleStats.role_won);
    }
}
