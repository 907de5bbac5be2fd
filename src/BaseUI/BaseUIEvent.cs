/*
 * UI event ids; 18 is also SystemEvent.LoadDependencyInjection's number.
 */
namespace BaseUI
{
    public enum BaseUIEvent
    {
        LeaveChannel = 19,
        LoadDependencyInjection = 18
    }
}
