// Stands in for the platform's result codes of scene picking; the four spellings of success share one value.
namespace Ath_CSharp.Interfaces
{
    public enum Scene3DErrorCode
    {
        NoError = 0,
        OK = 0,
        eNoError = 0,
        eSuccess = 0,
        InvalidInput = 1,
        UserInterrupt = 2,
        PromptError = 3,
        ParameterError = 4,
    }
}
