/*
 * Attaches the running Visual Studio debugger to local processes whose names contain a given text,
 * ignoring case, and reaches Visual Studio through its COM automation object. A positive delay
 * makes a failed attempt repeat on a background task, and it keeps repeating until an attempt gets
 * that far.
 */
namespace PrineNex.Common.Debug
{
    #region Using directives

    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using EnvDTE;

    #endregion

    public class VSDebugger
    {
        #region Static Methods

        public static void BeginAttachToProcess(String name, Int32 delay)
        {
            Task.Factory.StartNew(delegate
            {
                if (delay > 0)
                {
                    System.Threading.Thread.Sleep(delay);
                }

                VSDebugger.AttachToProcess(name, delay);
            });
        }

        public static void AttachToProcess(String name)
        {
            // A retry delay of -1 means a failure is not retried.
            VSDebugger.AttachToProcess(name, -1);
        }

        

        public static void AttachToProcess(String name, Int32 retryDelay)
        {
            try
            {
                // A null name becomes empty, and every process name contains the empty text, so
                // every process matches.
                name = name != null ? name.ToLower() : string.Empty;

                DTE dte = (DTE)System.Runtime.InteropServices.Marshal.GetActiveObject("VisualStudio.DTE." + VSMajorVersion);
                Processes processes = dte.Debugger.LocalProcesses;

                // Attach failures are swallowed for each process separately, so one process that
                // fails does not stop the others.
                foreach (Process proc in processes.OfType<Process>().Where(p => p.Name.ToLower().Contains(name)))
                {
                    try
                    {
                        if (proc != null)
                        {
                            proc.Attach();
                        }
                    }
                    catch(Exception) {}
                }
            }
            catch (Exception)
            {
                if (0 < retryDelay)
                {
                    VSDebugger.BeginAttachToProcess(name, retryDelay);
                }
            }
        }

        private static String VSMajorVersion 
        { 
            get 
            {
                var scan = System.Diagnostics.Process.GetProcessesByName("devenv").FirstOrDefault();
                // The major part of the first devenv process's file version becomes the ProgID
                // suffix, so a version whose first part is N yields N.0.
                var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(scan.Modules[0].FileName).FileVersion.Split('.');
                return version[0] + ".0";
            } 
        }

        #endregion
    }
}
