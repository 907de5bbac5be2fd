namespace Game.GameBundle.UI
{
    /// <summary>
    /// Event ids shared between panels. QUEST_NEW has the value of
    /// QuestDetailPanel.EVENT_QUEST_UPDATE, which the quest detail panel dispatches;
    /// QUEST_COMPLETE that of MapScene.EVENT_QUEST_COMPLETE, which the map scene dispatches.
    /// </summary>
    public enum UIEvent
    {
        QUEST_NEW = 10,
        QUEST_COMPLETE = 29,
    }
}
