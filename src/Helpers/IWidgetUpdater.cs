/*
 * Defines one operation, UpdateWidget, that code in each platform can implement.
 */
namespace PravCalendar.Helpers
{
    public interface IWidgetUpdater
    {
        void UpdateWidget();
    }
}
