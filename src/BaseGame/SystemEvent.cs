namespace BaseGame
{
    /// <summary>
    /// Loader and map events dispatched on the game bundle; the numbers are those of GameEvents.
    /// </summary>
    public enum SystemEvent
    {
        LoadMapComplete = 7,
        LoadControllerPatcherBegin = 12,
        LoadControllerLoadResource = 13,
        LoadControllerPatcherProgress = 14,
        LoadControllerPatcherError = 15,
        LoadControllerPatcherLoadingFileUpdate = 16,
        LoadControllerStatus = 17,
        LoadDependencyInjection = 18
    }
}
