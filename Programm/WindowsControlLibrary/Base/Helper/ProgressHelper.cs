namespace WindowsControlLibrary.Base.Helper;

/// <summary>
/// Merkt, ob die Fortschrittsanzeige gerade angehalten ist (InvokeHelper hält sie nur im äußersten Aufruf an).
/// </summary>
public static class ProgressHelper
{
    private static int angehalten;

    public static bool IsSuspended => angehalten > 0;

    public static void Suspend() => System.Threading.Interlocked.Increment(ref angehalten);

    public static void Resume()
    {
        if (System.Threading.Interlocked.Decrement(ref angehalten) < 0)
            System.Threading.Interlocked.Exchange(ref angehalten, 0);
    }
}
