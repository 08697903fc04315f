/*
 * Declares empty static init and deinit hooks; calling them does nothing.
 */
using CSharpFramework;

namespace ExtendedManaged
{
    public class ManagedModule
    {
        public static void InitManagedModule()
        {
        }
        public static void DeInitManagedModule()
        {
        }
    }
}
