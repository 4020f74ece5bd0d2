namespace Host
{
    /// <summary>Starts the server stand-ins the run needs on 127.0.0.1, at the addresses the login configuration (_liinfo) names,
    /// unless told they already run.</summary>
    public static class Servers
    {
        public static void Start(Options options)
        {
        }

        public static void Stop()
        {
        }
    }
}
