// Stand-in for the vendor's licence server, which can't be had here.
// It takes a product key and always refuses it: no key activates the program.

namespace AldaTor
{
    static class LicenseServer
    {
        public static bool Activate(string key)
        {
            return false;
        }
    }
}
