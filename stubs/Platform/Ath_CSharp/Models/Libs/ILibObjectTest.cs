// Stands in for the platform's interface of the library dialogs' test button.
using System;

namespace Ath_CSharp.Models.Libs
{
    public interface ILibObjectTest
    {
        bool CanTestDefinition(Library source, LibObjectDefinition definition);
        void TestDefinition(Library source, LibObjectDefinition definition, IntPtr ownerWindow);
    }
}
