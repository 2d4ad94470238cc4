/*
 * Marks, through named system mutexes visible to other processes, that an instance is running and
 * that a particular file is open. Constructing an object bumps a static counter whose first
 * increment creates a shared "running" mutex and tries to own it; Shutdown decrements it, and
 * reaching zero releases and disposes that mutex. CreateMutex builds a per-file mutex from the
 * path and bumps a second counter that manages a shared "file open" mutex in the same way, which
 * DeleteMutex undoes. Callers should pair construction with Shutdown and CreateMutex with
 * DeleteMutex so the counters return to zero.
 */
using System;
using System.Threading;

namespace BimBase
{
  /*====================================================================*/
  public class FileOpenMutex
  {
    /// <summary>
    /// The per-file mutex name is this prefix followed by the sanitized file path.
    /// </summary>
    private const string m_FileOpenMutexPrefix = "wingaeb";

    /// <summary>
    /// These names must match the literals WingaebInstanceInfo probes, so another process can
    /// detect a running instance or an open file.
    /// </summary>
    public const string AnyInstanceMutexName = "wingaebRunningMutex";
    public const string AnyFileOpenMutexName = "wingaebFileOpenMutex";
        
    /*----------------------------------------------------------------*/
    /* instance member variables                                      */
    /*----------------------------------------------------------------*/
    Mutex    m_Mutex;
    /// <summary>
    /// Records whether WaitOne succeeded, because ReleaseMutex throws when the calling thread does
    /// not own the mutex.
    /// </summary>
    bool     m_HaveMutexOwnership;

    /// <summary>
    /// Shared by all instances; the counters below decide when these mutexes are created and torn
    /// down.
    /// </summary>
    static Mutex m_StaticRunningMutex = null;
    static Mutex m_StaticFileOpenMutex = null;
    static bool m_HaveStaticRunningMutexOwnership = false;
    static bool m_HaveStaticFileOpenMutexOwnership = false;
    static int  m_RunningMutexCount  = 0;
    static int  m_FileOpenMutexCount = 0;
    /*----------------------------------------------------------------*/
    /* construction                                                   */
    /*----------------------------------------------------------------*/
    public FileOpenMutex()
    {
      m_Mutex = null;
      m_HaveMutexOwnership = false;

      IncreaseRunningInstanceCounter();
    }

    public void Shutdown()
    {
      DecreaseRunningInstanceCounter();
    }

    /*----------------------------------------------------------------*/
    /* member functions                                               */
    /*----------------------------------------------------------------*/
    public void CreateMutex(string fileName)
    {
      if ( ObjectHasMutex )
      {
        DeleteMutex();
      } // if


      // A backslash separates a namespace prefix in Windows kernel-object names, so colons and
      // backslashes are replaced; for example "C:\a\b.x" becomes "wingaebC__a_b.x".
      string fullMutexName = m_FileOpenMutexPrefix + fileName.Replace(':','_').Replace('\\', '_');

      // Keeps the last 250 characters so the file-name end stays distinct; a 300-character name
      // keeps characters 50 to 299.
      if ( fullMutexName.Length > 250 )
      {
        fullMutexName = fullMutexName.Substring(fullMutexName.Length - 250, 250);
      } // if

      // Passing false requests no initial ownership, so opening a mutex another process already
      // created does not block.
      m_Mutex = new Mutex(false, fullMutexName);
      IncreaseStaticFileOpenCounter();
    }
    /*----------------------------------------------------------------*/
    public bool ObjectHasMutex
    {
      get 
      {
        return (m_Mutex != null);
      }
    }

    public bool GetMutexOwnership()
    {
      if ( m_Mutex != null )
      { 
        // A zero timeout returns at once; false means another holder already owns this file's
        // mutex.
        m_HaveMutexOwnership = m_Mutex.WaitOne(0, false);
        return m_HaveMutexOwnership;
      }
      m_HaveMutexOwnership = false;
      return false;
    }

    public void DeleteMutex()
    {
      if ( m_HaveMutexOwnership )
      {
        m_Mutex?.ReleaseMutex();
        m_HaveMutexOwnership = false;
      } // if

      m_Mutex?.Dispose();
      m_Mutex = null;
      DecreaseStaticFileOpenCounter();
    }

    /*----------------------------------------------------------------*/
    private static void DeleteRunningMutex()
    {
      if (m_HaveStaticRunningMutexOwnership)
      {
        m_StaticRunningMutex?.ReleaseMutex();
        m_HaveStaticRunningMutexOwnership = false;
      } // if

      m_StaticRunningMutex?.Dispose();
      m_StaticRunningMutex = null;
    }

    /*----------------------------------------------------------------*/
    private static void IncreaseRunningInstanceCounter()
    {
      // Interlocked keeps the count consistent across threads, and only the transition from 0 to 1
      // creates the mutex.
      if (Interlocked.Increment(ref m_RunningMutexCount) == 1)
      {
        m_StaticRunningMutex = new Mutex(false, AnyInstanceMutexName);
        // Even if ownership fails because another process holds it, the open handle keeps the name
        // existing for probes.
        m_HaveStaticRunningMutexOwnership = m_StaticRunningMutex?.WaitOne(0, false) ?? false;
      } // if
    }

    private static void DecreaseRunningInstanceCounter()
    {
      if (Interlocked.Decrement(ref m_RunningMutexCount) == 0)
      {
        DeleteRunningMutex();
      } // if
    }

    /*----------------------------------------------------------------*/
    private static void DeleteFileOpenMutex()
    {
      if (m_HaveStaticFileOpenMutexOwnership)
      {
        m_StaticFileOpenMutex?.ReleaseMutex();
        m_HaveStaticFileOpenMutexOwnership = false;
      } // if

      m_StaticFileOpenMutex?.Dispose();
      m_StaticFileOpenMutex = null;
    }
    
    /*----------------------------------------------------------------*/
    private static void IncreaseStaticFileOpenCounter()
    {
      if (Interlocked.Increment(ref m_FileOpenMutexCount) == 1)
      {
        m_StaticFileOpenMutex = new Mutex(false, AnyFileOpenMutexName);
        m_HaveStaticFileOpenMutexOwnership = m_StaticFileOpenMutex?.WaitOne(0, false) ?? false;
      } // if
    }
    private static void DecreaseStaticFileOpenCounter()
    {
      if (Interlocked.Decrement(ref m_FileOpenMutexCount) == 0)
      {
        DeleteFileOpenMutex();
      } // if
    }

  } // FileOpenMutex
}
