/*
 * A collection of platform services: device logging and id, database connections, schedulers,
 * orientation, the background synchro service, native pickers and maps, and process control.
 */
using System;
using zenteNix;

namespace solbeRel.DependencyServices
{
    public interface IDS_Tools
    {
        void DebugDeviceLogging(string message);
        string GetUUID();
        DbConnection GetNewConnection();
        DbConnection GetDemoDatabase();
        PortableScheduler GetPriorityScheduler(ThreadPriority priority);
        eDeviceOrientations Orientation { get; }

        /// <summary>
        /// Start, stop and query the background synchronisation service.
        /// </summary>
        void StartSynchroService();
        void StopSynchroService();
        bool IsSynchroServiceRunning();

        void InvalidateOptionsMenu();
        void ShowDatePickerDialog(DateTime dateTime, object o, string propertyName, string headerText);
        void ShowTimePickerDialog(TimeSpan time, object o, string propertyName, string headerText);
        void OpenMap(double latitude, double longitude);
        double DistanceBetween(double latitudeA, double longitudeA, double latitudeB, double longitudeB);

        void TrimEndValues(object o);
        string GetStackTrace();
        void Sleep(int milliseconds);
        void ExitApplication();
    }
}
