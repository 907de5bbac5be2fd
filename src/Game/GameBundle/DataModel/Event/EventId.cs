namespace Game.GameBundle.DataModel.Event
{
    /// <summary>
    /// Event ids of the map scene. QUEST_DELETE is the quest-deleted event (22, the number
    /// QuestDetailPanel listens to); its argument is the deleted Quest.
    /// </summary>
    public enum EventId
    {
        QUEST_DELETE = 22,
    }
}
