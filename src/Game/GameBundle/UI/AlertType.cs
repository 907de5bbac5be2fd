namespace Game.GameBundle.UI
{
    /// <summary>
    /// Alert kinds passed as the type of AlertPanel.AlertShow; the values are AlertPanel's TYPE_*
    /// ids, which the panel does not read.
    /// </summary>
    public static class AlertType
    {
        public const int OK = AlertPanel.TYPE_ERROR;
        public const int YESNO = AlertPanel.TYPE_NOTICE;
        public const int BUTTON_2 = AlertPanel.TYPE_NOTICE;
    }
}
