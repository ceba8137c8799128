/*
 * Declares the sync mode, sync schedule and sync start-before options as plain enums with default
 * numbering.
 */
namespace IXREFEN.ALRAVIA.Shared
{
    public enum SyncMode
    {
        syncNow,
        sendAllData,
        eraseDataOnHandheld,
        reviewData
    };

    public enum SyncSchedule
    {
        WeekdayDay,
        WeekdayNight,
        Weekend
    };

    /// <summary>
    /// With default numbering, each member's integer equals its week count, for example None is 0
    /// and TwoWeeks is 2.
    /// </summary>
    public enum SyncStartBefore
    {
        None,
        OneWeek,
        TwoWeeks,
        ThreeWeeks,
        FourWeeks
    };
}
