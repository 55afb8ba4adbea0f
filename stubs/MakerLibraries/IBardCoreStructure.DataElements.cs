// Stand-in for the maker's profiled items (IBardCoreStructure.DataElements): filters and schedule descriptors.
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.TaskScheduler;

namespace IBardCoreStructure.DataElements
{
    /// <summary>An item that a user names and picks by id: a filter or a schedule.</summary>
    public interface IProfiledItem
    {
        long ProfileId { get; }
        string Name { get; }
        bool IsDefaultProfile { get; }

        /// <summary>The name shown to the user.</summary>
        string UserFriendlyName { get; }
    }

    [Serializable]
    public class ProfiledItemsCollection<T> : List<T> where T : IProfiledItem
    {
        /// <summary>The item with the id, or the default when none has it.</summary>
        public T GetById(long profileId)
        {
            return this.FirstOrDefault(item => item.ProfileId == profileId);
        }
    }

    public enum FilterType
    {
        NoFilter,
        Include,
        Exclude
    }

    /// <summary>Which files a backup takes.</summary>
    [Serializable]
    public class FilterData : IProfiledItem, ICloneable, IEquatable<FilterData>
    {
        public FilterData(long profileId, bool isDefaultProfile)
        {
            ProfileId = profileId;
            IsDefaultProfile = isDefaultProfile;
        }

        public long ProfileId { get; set; }

        public long Id
        {
            get { return ProfileId; }
        }

        public string Name { get; set; }
        public bool IsDefaultProfile { get; private set; }
        public bool IsNamedProfile { get; set; }

        /// <summary>A filter that the database has not stored yet.</summary>
        public bool IsNew
        {
            get { return ProfileId == 0; }
        }

        public string UserFriendlyName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name)) return Name;
                return IsDefaultProfile ? "DefaultFilter" : "NewFilter";
            }
        }

        public FilterType FilterType { get; set; }
        public string ExtensionFilter { get; set; }
        public FilterType SQLServerFilterType { get; set; }
        public string SQLServerExtensionFilter { get; set; }
        public bool SystemFilesDeny { get; set; }
        public bool HiddenFilesDeny { get; set; }
        public bool IETempBackupDeny { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public bool Equals(FilterData other)
        {
            return other != null && ProfileId == other.ProfileId && Name == other.Name && IsDefaultProfile == other.IsDefaultProfile
                && IsNamedProfile == other.IsNamedProfile && FilterType == other.FilterType && ExtensionFilter == other.ExtensionFilter
                && SQLServerFilterType == other.SQLServerFilterType && SQLServerExtensionFilter == other.SQLServerExtensionFilter
                && SystemFilesDeny == other.SystemFilesDeny && HiddenFilesDeny == other.HiddenFilesDeny && IETempBackupDeny == other.IETempBackupDeny;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FilterData);
        }

        public override int GetHashCode()
        {
            return ProfileId.GetHashCode();
        }
    }

    public interface IScheduleDescriptor : IProfiledItem
    {
    }

    /// <summary>The id and name of a schedule, without its triggers.</summary>
    [Serializable]
    public class ScheduleDescriptor : IScheduleDescriptor
    {
        public ScheduleDescriptor(Schedule schedule)
            : this(schedule.Id, null, schedule.Name, schedule.IsDefault)
        {
        }

        /// <param name="type">The kind of schedule, as the caller classifies schedules.</param>
        public ScheduleDescriptor(long profileId, Enum type, string name, bool isDefaultProfile = false)
        {
            ProfileId = profileId;
            Type = type;
            Name = name;
            IsDefaultProfile = isDefaultProfile;
        }

        public long ProfileId { get; private set; }
        public Enum Type { get; private set; }
        public string Name { get; private set; }

        /// <summary>The account's default schedule, which stays when others are removed.</summary>
        public bool IsDefaultProfile { get; private set; }

        public string UserFriendlyName
        {
            get { return Name; }
        }
    }
}
