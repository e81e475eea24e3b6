/*
 * Default ISyncSettings: holds the sync direction, merge mode, delete flag, filters, compare
 * properties and logger. It also owns a Context that stores metadata either in a given directory
 * or, when none is given, in a fixed folder under the user's local application data.
 * SetDefaultProps maps a numeric folder type to a FolderType and picks that type's default list of
 * properties to compare. GetProperties then filters a type's properties by that list.
 */
using LORVETRO.PublicFolder;
using LORVETRO.PublicFolder.enums;
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider;
using LORVETRO.PublicFolder.OutlookProvider.Helpers;
using LORVETRO.PublicFolder.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LORVETRO.Sync2.PublicFolderSync
{
    public class SyncSettings : ISyncSettings
    {
        /// <summary>
        /// Both start at the enum's zero value.
        /// </summary>
        public SyncDirection SyncDirection { get; set; } = default(SyncDirection);
        public SyncMergeMode SyncMergeMode { get; set; } = default(SyncMergeMode);

        public FolderItemDeleteFlag DeleteFlag { get; set; } = FolderItemDeleteFlag.Default;


        public SyncSettings(string path)
        {
            // A null or empty path selects the fixed default folder; any other path is used as
            // given.
            path = string.IsNullOrEmpty(path) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\4Team\Sync2Cloud\PublicFolders\PublicSyncMetadata" : path;
            FilterOptions = new List<IFilterOption>();
            // The context is created once here and cannot be replaced, because the property has no
            // setter.
            Context = new Context(path);
        }

        public IContext Context { get; }
        public List<IFilterOption> FilterOptions { get; }
        public bool OverrideNewerModifications { get; set; }
        /// <summary>
        /// This stays null until it is set directly or through SetDefaultProps, and GetProperties
        /// passes it on unchanged.
        /// </summary>
        public List<string> CompareProperties { get; set; }
        public ILogger Logger { get; set; } = GlobalLogger.Instance.Logger;
        public List<PropertyInfo> GetProperties(Type type) => type.GetFilteredProperties(CompareProperties).ToList();
        public List<string> GetAllPropertyNames(Type type) => type.GetItemPropertyNames().ToList();
        public Type GetFolderMessageType(FolderType folderType) => folderType.GetFolderMessageType();

        /// <summary>
        /// For example, 2 maps to Appointment and selects the appointment defaults, while 0 or 9
        /// map to Mail and select the mail defaults.
        /// </summary>
        public void SetDefaultProps(int type)
        {
            var folderType = ToFolderType(type);
            
            switch (folderType)
            {
                case FolderType.Appointment:
                    this.CompareProperties = DefaultCompareProperties.AppointmentProperties;
                    break;
                case FolderType.Contact:
                    this.CompareProperties = DefaultCompareProperties.ContactProperties;
                    break;
                case FolderType.Mail:
                    this.CompareProperties = DefaultCompareProperties.MailProperties;
                    break;
                case FolderType.Note:
                    this.CompareProperties = DefaultCompareProperties.NoteProperties;
                    break;
                case FolderType.Task:
                    this.CompareProperties = DefaultCompareProperties.TaskProperties;
                    break;
                case FolderType.Journal:
                    this.CompareProperties = DefaultCompareProperties.JournalProperties;
                    break;
                default:
                    this.CompareProperties= DefaultCompareProperties.DefaultProperties;
                    break;
            }
        }

        private FolderType ToFolderType(int type)
        {
            // Numbers outside 1 to 6 fall back to Mail rather than raising an error.
            switch (type)
            {
                case 1: return FolderType.Contact;
                case 2: return FolderType.Appointment;
                case 3: return FolderType.Task;
                case 4: return FolderType.Mail;
                case 5: return FolderType.Journal;
                case 6: return FolderType.Note;
                default: return FolderType.Mail;
            }
        }
    }
}
