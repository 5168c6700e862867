/*
 * Declares an empty internal class that has no members or behavior.
 */
namespace Agilent.CalTest.Common.CommonTypes
{
    internal class TestEnums
    {
    }
}
