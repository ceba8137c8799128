using System.Security;

namespace IXREFEN.ALRAVIA.Shared
{
#pragma warning disable 1591

    public enum ElementStyle
    {
        Square = 0,
        Circle = 1
    }

    public enum SyncEndAfter
    {
        None = 0, OneMonth = 1, TwoMonths = 2, ThreeMonths = 3, FourMonths = 4, FiveMonths = 5, SixMonths = 6, TwelveMonths = 7, EighteenMonths = 8
    }

    public enum FileAsFormat
    {
        FirstLast = 0, LastFirst, Company, LastFirstCompany, CompanyLastFirst
    }    

    public enum DeleteSyncLogMode
    {
        deleteAll,
        updateTypeDeletedOnly
    }



    public enum AccountTypeStatus { Active, Disabled, Expired };

    public enum AccountType { Key, Trial };
    public enum AccountTypeName { BBEntry, BBBasic, BBPro, WMEntry, WMBasic, WMPro, iPhoneEntry, iPhoneBasic, iPhonePro };

    public enum HttpProtocolVersion { ProtocolVersion10, ProtocolVersion11 }              
}
