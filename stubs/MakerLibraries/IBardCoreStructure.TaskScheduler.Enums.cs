// Stand-in for the maker's scheduler enums (IBardCoreStructure.TaskScheduler.Enums).
using System;

namespace IBardCoreStructure.TaskScheduler.Enums
{
    [Flags]
    public enum DaysOfTheWeek
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
