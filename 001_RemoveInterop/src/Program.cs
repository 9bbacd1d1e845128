/*
 * Replaces the interop library in the folder named on the command line with the copy held in that
 * folder's "Interop" subfolder. It then deletes the "command" value under the open-command keys of
 * two file-type entries in HKEY_CLASSES_ROOT. The registry step runs even when no argument is
 * given or the library swap is skipped.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;

namespace RemoveInterop
{
    class Program
    {
        static void Main(string[] args)
        {
            if ( args.Length != 0 )
            {
                string Path = args[0];
                // Arguments are rejoined with single spaces so an unquoted path containing spaces
                // still works, e.g. "C:\Program" and "Files\App" become " C:\Program Files\App",
                // and Trim then drops the leading space.
                if ( args.Length > 1 )
                {
                    Path = "";
                    foreach (string s in args)
                    {
                        Path = Path + " " + s;
                    }
                }

                Path = Path.Trim();
                if ( System.IO.Directory.Exists(Path) == true )
                {
                    string InteropFolder = System.IO.Path.Combine(Path, "Interop");
				
                    if ( System.IO.Directory.Exists( InteropFolder ) == true )
                    {
                        string [] NewInteropLocation = System.IO.Directory.GetFiles( InteropFolder, "Interop.rzdcxLib.dll" );
                        if ( NewInteropLocation.Length != 0 )
                        {
                            string [] ExistingInteropLocation = System.IO.Directory.GetFiles( Path, "Interop.rzdcxLib.dll" );
                            // The swap happens only when both copies exist. The old file is
                            // deleted first because File.Move throws if the destination already
                            // exists, and the moved copy no longer remains in the subfolder.
                            if ( ExistingInteropLocation.Length != 0 )
                            {
                                // remove the actual location one
                                System.IO.File.Delete( ExistingInteropLocation[0] );
                                // move the one from the Interop folder
                                System.IO.File.Move( NewInteropLocation[0], System.IO.Path.Combine( Path, "Interop.rzdcxLib.dll" ) );
                            }
                        }
                    }
                }
            }

            RemoveCommandKeyFromRegistry("DCM file");
            RemoveCommandKeyFromRegistry("DICOM file");
        }

        /// <summary>
        /// A missing folder leaves permissions unchanged. NoPropagateInherit passes the new rule
        /// only to the folder's immediate children.
        /// </summary>
        private static void GrantAccess(string Folder)
        {
            if (System.IO.Directory.Exists(Folder))
            {
                DirectoryInfo dInfo = new DirectoryInfo(Folder.Trim());
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                // this sets Everyone as having full control
                dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));

                dInfo.SetAccessControl(dSecurity);
            }
        }

        /// <summary>
        /// Only the value named "command" inside the key is removed, not the key. A missing key
        /// yields null and is skipped, and a missing value or access error is swallowed by the
        /// catch.
        /// </summary>
        private static void RemoveCommandKeyFromRegistry(string subkey)
        {
            try
            {
                using (RegistryKey cr = Registry.ClassesRoot.OpenSubKey(subkey + "\\shell\\open\\command", true))
                {
                    if (cr != null)
                    {
                        //delete value
                        cr.DeleteValue("command");
                    }
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
