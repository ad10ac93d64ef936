// Stands in for the platform's ways of using a library definition; Undefined (0) is none.
namespace Ath_CSharp.VMs.Libraries
{
    public enum UseModeType
    {
        Undefined = 0,
        New = 1,
        Insert = 2,
        Attach = 3,
        Detach = 4,
        Detatch = Detach,
        Update = 5,
        EditParams = 6,
        ObjBlock = 7,
        ObjSolid = 8,
        ObjProjection = 9,
        ChangeBarAndBracing = 10,
        DefaultValues = 11,
        DefaultValuesAlignedWithDependentObjects = 12,
        CopyArms = 13,
        CopyFlags = 14,
        SharePicture = 15,
        CopyShowBorder = 16,
    }
}
