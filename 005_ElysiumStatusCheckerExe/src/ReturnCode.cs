/*
 * Exit codes from Main, matching the values listed in the usage text.
 */
namespace Elysium.StatusCheckerExe
{
    static class ReturnCode
    {
        public const int Running = 0;
        public const int Stopped = 1;
        public const int ArgumentError = 9999;
    }
}
