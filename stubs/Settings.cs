// Stand-in for the enums and settings of LORVETRO.PublicFolder, which cannot be had. The compare
// lists name properties of the stand-in message, StoreMessage.
using System.Collections.Generic;
using LORVETRO.PublicFolder.Interfaces;

namespace LORVETRO.PublicFolder.enums
{
    public enum SyncDirection { Both, LocalToPublic, PublicToLocal }

    public enum SyncMergeMode { Newest }

    public enum FolderItemDeleteFlag { Default }

    public enum FolderType { Contact, Appointment, Task, Mail, Journal, Note }
}

namespace LORVETRO.PublicFolder.Settings
{
    public class GlobalLogger
    {
        public static GlobalLogger Instance { get; } = new GlobalLogger();

        public ILogger Logger { get; set; }
    }

    public static class DefaultCompareProperties
    {
        public static List<string> MailProperties { get; } = new List<string> { "Subject", "Body" };
        public static List<string> AppointmentProperties { get; } = new List<string> { "Subject", "Body" };
        public static List<string> TaskProperties { get; } = new List<string> { "Subject", "Body" };
        public static List<string> JournalProperties { get; } = new List<string> { "Subject", "Body" };
        public static List<string> ContactProperties { get; } = new List<string> { "Subject" };
        public static List<string> NoteProperties { get; } = new List<string> { "Body" };
        public static List<string> DefaultProperties { get; } = new List<string> { "Subject", "Body" };
    }
}
