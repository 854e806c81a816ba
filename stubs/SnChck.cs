// Stand-in for SnChck, the licence check library (not served by any registry).
// It knows no registered copy and accepts no serial, so the trial check stays in force.
namespace SnChck
{
    public static class Register
    {
        /// <summary>
        /// Answers whether this copy is registered: never.
        /// </summary>
        public static bool checkIfRegistered()
        {
            return false;
        }

        /// <summary>
        /// Would store the activation; the stand-in stores nothing.
        /// </summary>
        public static void AddSrialRegistryKey(string email, string code)
        {
        }
    }

    public static class SerialKeys
    {
        /// <summary>
        /// Refuses every serial.
        /// </summary>
        public static bool VerifySerial(string email, string code)
        {
            return false;
        }
    }
}
