/// <summary>
/// Pairs the id of an objective to complete with the id of the objective that should follow it.
/// </summary>
public class ObjectiveInfo
{
    public string objectiveToComplete;
    public string nextObjectiveId;

    public ObjectiveInfo(string objectiveToComplete, string nextObjectiveId)
    {
        this.objectiveToComplete = objectiveToComplete;
        this.nextObjectiveId = nextObjectiveId;
    }
}
