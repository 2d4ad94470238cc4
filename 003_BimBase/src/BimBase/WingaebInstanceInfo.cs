/*
 * Lets any process learn whether the running or file-open mutex currently exists by trying to open
 * it by name.
 */
using System.Threading;

namespace BimBase
{
  /*====================================================================*/
  public static class WingaebInstanceInfo
  {
    /// <summary>
    /// These literals must match FileOpenMutex.AnyInstanceMutexName and AnyFileOpenMutexName.
    /// </summary>
    private const string m_MutexNameRunning = "wingaebRunningMutex";
    private const string m_MutexNameFileOpen = "wingaebFileOpenMutex";

    private static bool CheckMutex(string name)
    {
      bool foundMutex = false;

      // OpenExisting throws when no such mutex exists; the empty catch turns that, and any other
      // failure, into false.
      try
      {
        using (var mtx = Mutex.OpenExisting(name))
        {
          if (mtx != null)
          {
            foundMutex = true;
          }
        }
      }
      catch { }
      return foundMutex;
    }

    public static bool IsWingaebRunning()
    {
      return CheckMutex(m_MutexNameRunning);
    }
    public static bool HasWingaebFileOpen()
    {
      return CheckMutex(m_MutexNameFileOpen);
    }
  } // WingaebInstanceInfo
}
