// Stand-in for the Outlook and Word interop assemblies (Microsoft.Office.Interop.Outlook and
// .Word), which are not served here. Only the members the add-in calls; the stand-in Outlook
// (stubs/Outlook) implements them, as Outlook's COM objects do.
namespace Microsoft.Office.Interop.Outlook
{
    public interface _Application
    {
        string Version { get; }
        NameSpace GetNamespace(string Type);
        Inspector ActiveInspector();
    }

    public interface _NameSpace
    {
        Recipient CurrentUser { get; }
    }

    public interface NameSpace : _NameSpace
    {
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        AddressEntry AddressEntry { get; }
    }

    public interface AddressEntry
    {
        ExchangeUser GetExchangeUser();
    }

    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    public interface Inspector
    {
        object CurrentItem { get; }
        object WordEditor { get; }
    }

    public interface AppointmentItem
    {
        string Organizer { get; }
    }
}

namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
        Range Content { get; }
    }

    public interface Range
    {
        void InsertFile(string FileName);
    }
}
