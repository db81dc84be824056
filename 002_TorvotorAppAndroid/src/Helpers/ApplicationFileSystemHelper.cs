/*
 * Finds and creates the app's folder tree on storage. It has a base folder chosen once per
 * process, fixed subfolders for media, logs, temporary files and images, and a per-entity
 * hierarchy under the media folder built from each entity's BizId. Every folder getter creates its
 * folder if it is missing, but only the last level, so each parent must be produced first by the
 * getter it builds on. It also opens a file in an external viewer app and reads a file's
 * extension.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Torvotor.Core.DataAccess.Model;
using Java.IO;
using Android.Net;
using Android.Widget;

namespace Torvotor.App.Android.Helpers
{
    public static class ApplicationFileSystemHelper
    {
        /// <summary>
        /// Cached base folder, set on first access and reused afterwards.
        /// </summary>
        private static File baseAppFolder;
        public static bool IsExternalStorageMounted
        {
            get
            {
                if (global::Android.OS.Environment.MediaMounted.Equals(global::Android.OS.Environment.ExternalStorageState))
                {
                    return true;
                }

                return false;
            }
        }

        public static File ApplicationBaseFolder
        {
            get
            {
                if (baseAppFolder == null)
                {
                    // External storage is checked only on first access. If storage is mounted or
                    // unmounted later, the cached choice stays for the life of the process.
                    var appFolder = IsExternalStorageMounted ? new File(global::Android.OS.Environment.ExternalStorageDirectory, "TorvotorCloud") : Application.Context.FilesDir;
                    
                    if (!appFolder.Exists())
                    {
                        // Mkdir creates a single level, and its result is not checked.
                        appFolder.Mkdir();
                    }

                    baseAppFolder = appFolder;
                }
                return baseAppFolder;
            }
        }

        public static File ApplicationMediaFolder
        {
            get
            {
                // The media, log, temp and images getters rebuild the File and check the disk on
                // every access.
                File folder = new File(ApplicationBaseFolder, "Media");
                if (!folder.Exists())
                {
                    folder.Mkdir();
                }

                return folder;
            }
        }

        public static File ApplicationLogFolder
        {
            get
            {
                File folder = new File(ApplicationBaseFolder, "Logs");
                if (!folder.Exists())
                {
                    folder.Mkdir();
                }

                return folder;
            }
        }

        public static File ApplicationTemporaryFolder
        {
            get
            {
                File folder = new File(ApplicationBaseFolder, "Temp");
                if (!folder.Exists())
                {
                    folder.Mkdir();
                }

                return folder;
            }
        }

        public static File ApplicationImagesFolder
        {
            get
            {
                File folder = new File(ApplicationBaseFolder, "Images");
                if (!folder.Exists())
                {
                    folder.Mkdir();
                }

                return folder;
            }
        }
        
        public static File GetEntityFolder<T>(T entity)
        {
            // Sites are nested under their customer and installations under their site, for
            // example Media/Customers/<customer BizId>/Sites/<site
            // BizId>/Instalations/<installation BizId>. Work orders sit separately under
            // Media/WorkOrders.
            if (entity is Customer)
            {
                var customer = entity as Customer;
                var customersFolder = getApplicationFolder(ApplicationMediaFolder, "Customers");
                return getApplicationFolder(customersFolder, customer.BizId);
            }
            else if (entity is Site)
            {
                var site = entity as Site;
                // Recurses to the parent entity, so site.Customer must be set, and for
                // installations installation.Site must be set as well.
                var customerFolder = GetEntityFolder<Customer>(site.Customer);
                customerFolder = getApplicationFolder(customerFolder, "Sites");
                return getApplicationFolder(customerFolder, site.BizId);
            }
            else if (entity is Installation)
            {
                var installation = entity as Installation;
                var siteFolder = GetEntityFolder<Site>(installation.Site);
                siteFolder = getApplicationFolder(siteFolder, "Instalations");
                return getApplicationFolder(siteFolder, installation.BizId);
            }
            else if (entity is WorkOrder)
            {
                var workOrder = entity as WorkOrder;
                var workOrdersFolder = getApplicationFolder(ApplicationMediaFolder, "WorkOrders");
                return getApplicationFolder(workOrdersFolder, workOrder.BizId);
            }
            // Reached for any other type and also for a null entity. For a null entity, GetType
            // itself throws a NullReferenceException before the ArgumentException is built.
            throw new ArgumentException("Not supported type of entity", entity.GetType().ToString());
        }

        public static File GetEntitySubFolder<T>(T entity, string subFolder)
        {
            // Creates the whole entity path first, then the one extra level.
            var baseSubFolder = GetEntityFolder<T>(entity);
            File folder = new File(baseSubFolder, subFolder);
            if (!folder.Exists())
            {
                folder.Mkdir();
            }

            return folder;
        }

        public static void OpenFile(Context context, File file, string mimeType)
        {
            Intent viewFileIntent = new Intent(Intent.ActionView);
            viewFileIntent.SetDataAndType(global::Android.Net.Uri.Parse(file.ToURI().ToString()), mimeType);
            viewFileIntent.SetFlags(ActivityFlags.NoHistory);
            // AddFlags combines, so all three flags are in effect when the activity starts.
            viewFileIntent.AddFlags(ActivityFlags.ClearTask);
            // NewTask lets StartActivity run from a context that is not an activity.
            viewFileIntent.AddFlags(ActivityFlags.NewTask);

            try
            {
                context.StartActivity(viewFileIntent);
            }
            catch (ActivityNotFoundException)
            {
                // Thrown when no installed app handles the given MIME type. The user then sees a
                // long toast instead of a crash.
                Toast.MakeText(context, Resource.String.Error_DocumentsHandlerNotInstalled, ToastLength.Long).Show();
            }
        }

        public static string GetExtention(this File file)
        {
            // Takes the text after the last dot of the full path, so "/sdcard/Media/report.pdf"
            // gives "pdf". A path with no dot returns the whole path.
            var paths = file.AbsolutePath.Split(new char[] {'.'});
            return paths[paths.Length - 1];
        }

        private static File getApplicationFolder(File baseFolder, string subFolder)
        {
            File folder = new File(baseFolder, subFolder);

            if (!folder.Exists())
            {
                folder.Mkdir();
            }

            return folder;
        }
    }
}
