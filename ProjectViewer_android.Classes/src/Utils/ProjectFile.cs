/*
 * Saves the open project to a file location and drives the Save As and save-before-continuing
 * flows of the UI. Save serializes the project and hands the stream to the location, then clears
 * the recovery file and the changes flag. SaveAs makes sure the cloud consumer is authorized,
 * retrying itself after each sign-in route. It then lets the user pick a folder and saves on a
 * thread-pool thread before recording the new location as the current one. SaveConfirmationDialog
 * asks whether to save pending changes and then calls the given continuation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Diagnostics;
using Java.Interop;
using ValdeTra.Mpp;
using PrinoZa;
using ProjectViewer_android.Classes.Dialogs;
using System.IO;
using ProjectViewer_android.Classes.Fragments.Phone.Dialogs;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;

namespace ProjectViewer_android.Classes.Utils
{
    public static class ProjectFile
    {
        /// <summary>
        /// The format is upper-cased before serializing, so "mpp" is passed on as "MPP"; the
        /// content type comes back from the project's own Save.
        /// </summary>
        public static void Save(MPPFile mpp, FileLocation location, String format, bool overwrite = true)
        {
            MemoryStream outstream = new MemoryStream();
            format = format.ToUpper();
            string contentType = "";
            outstream = mpp.Save(format, out contentType);
            // The recovery file is removed and ChangesWereMade is cleared only after location.Save
            // returns; if it throws, both are left as they were.
            location.Save(outstream, contentType, overwrite);

            //Give rid of used temp file
            string tempFileName = AppActivity.GetRecoveryFilePath();
            if (System.IO.File.Exists(tempFileName))
            {
                System.IO.File.Delete(tempFileName);
            }
            AppActivity.ChangesWereMade = false;
        }

        public static void SaveAs(MPPFile mppFile, CloudStorageConsumer cloudStorageConsumer)
        {
            // With no project open, a toast is shown and nothing else happens.
            if (mppFile == null)
            {
                Toast.MakeText(Android.App.Application.Context, "You must open a project first!", ToastLength.Long).Show();
                return;
            }

            // Dialogs are hosted on the tablet activity when there is one, otherwise on the phone
            // activity.
            Android.App.Activity guestActivity = null;
            if (AppActivity.TabletActivity != null)
            {
                guestActivity = AppActivity.TabletActivity;
            }
            else
            {
                guestActivity = AppActivity.PhoneActivity;
            }


            int consumerLogoId = AppActivity.GetClouConsumerLogo(cloudStorageConsumer);
            string fileName = AppActivity.MPPFile.mFileName;
            string fileId = "", filePath = "", directoryPath;
            // For Box, the process-wide security protocol is switched to TLS 1.2 before any call
            // is made.
            if (cloudStorageConsumer is BoxConsumer)
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            }

            // Only an authorized consumer gets the directory picker; otherwise the else branch
            // signs in and calls SaveAs again, so this check runs once more after sign-in.
            if (cloudStorageConsumer.TokenIsOk())
            {
                DirectoryPickerDialog directoryPicker = new DirectoryPickerDialog(fileName);
                directoryPicker.consumer = cloudStorageConsumer;
                // Runs after a folder is picked. The cloud calls go to the thread pool while the
                // loading dialog stays up, and every UI change goes back through
                // RunOnUiThreadHelper.
                directoryPicker.onPickedDirectory = () =>
                {
                    ProjectViewer_android.Classes.Dialogs.LoadingDialog loadingDlg = new ProjectViewer_android.Classes.Dialogs.LoadingDialog();
                    loadingDlg.Show(guestActivity.FragmentManager, "Loading dialog");

                    ThreadPool.QueueUserWorkItem((object state) =>
                    {
                        // The name typed in the picker replaces the captured file name; it is
                        // compared and saved with ".mpp" appended.
                        fileName = directoryPicker.fileName;
                        List<CloudItem> Items;
                        try
                        {
                            // Listing the chosen folder for .mpp files can fail; the error message
                            // is then shown and the picker stays open for another try.
                            Items = cloudStorageConsumer.ListFilesInFolder(directoryPicker.chosenItem.Id, new string[] { ".mpp" });
                        }
                        catch (Exception ex)
                        {
                            AppActivity.RunOnUiThreadHelper.Execute(() =>
                            {
                                loadingDlg.Dismiss();
                                Toast.MakeText(guestActivity, ex.Message, ToastLength.Long).Show();
                            });
                            return;
                        }

                        bool isOverwrite = false;
                        CloudItem cloudItem = null;

                        // A case-sensitive exact match on the name plus ".mpp" selects overwrite
                        // mode and captures the first matching item and its id. For example, the
                        // name "Plan" matches "Plan.mpp" but not "plan.mpp".
                        isOverwrite = Items.Exists(item =>
                        {
                            if (item.Name.Equals(fileName + ".mpp"))
                            {
                                cloudItem = item;
                                fileId = item.Id;
                                return true;
                            }                        
                            return false;       
                        });                  

                        directoryPath = directoryPicker.chosenItem.Id;
                        filePath = directoryPicker.fullPath;

                        string currentFileName = mppFile.mFileName;
                        // The new name is set on the project before saving, because a location for
                        // a new file takes its name from mppFile.mFileName.
                        mppFile.mFileName = fileName + ".mpp";

                        // Root folders, with id "root" or "/", get the name appended without a
                        // separator. For example, fullPath "/Docs" with the name "Plan" gives
                        // "/Docs/Plan.mpp".
                        if (directoryPath.Equals("root") || directoryPath.Equals("/"))
                        {
                            filePath += mppFile.mFileName;
                        }
                        else
                        {
                            filePath += "/" + mppFile.mFileName;
                        }

                        try
                        {
                            CloudFileLocation location;
                            // An existing item becomes an overwrite location with its own consumer
                            // and id; otherwise a new-file location is built in the chosen folder.
                            if (isOverwrite)
                            {
                                location = new CloudFileLocation(cloudItem);
                            }
                            else
                            {
                                location = new CloudFileLocation(cloudStorageConsumer, mppFile.mFileName, directoryPath);
                            }

                            try
                            {
                                Save(mppFile, location, "mpp", isOverwrite);

                                // location.CloudItem is read after Save because the consumer's
                                // save call returns the item that was written, and
                                // CloudFileLocation stores it.
                                AppActivity.OpenedProject = new OpenedProject(location.CloudItem.Name, filePath, cloudStorageConsumer.name, consumerLogoId, location.CloudItem.Id, null);
                                AppActivity.AddProject(AppActivity.appActivity.backstageOpenRecentProjectsList, AppActivity.OpenedProject);
                                // With CurrentFileLocation set, later saves from
                                // SaveConfirmationDialog write to this file without asking for a
                                // location.
                                AppActivity.CurrentFileLocation = location;

                                // Drive365 saves also announce the item as opened exclusively
                                // through PMOHelper.
                                if (cloudStorageConsumer is Drive365Consumer)
                                {
                                    PMOHelper.SendOpenedExclusively(cloudStorageConsumer as Drive365Consumer, location.CloudItem.Id);
                                }

                            }
                            catch (Exception ex) 
                            {
                                // A failed save is reported by toast, and control then falls
                                // through to dismiss both the loading dialog and the picker.
                                AppActivity.RunOnUiThreadHelper.Execute(() =>
                                {
                                    Toast.MakeText(guestActivity, ex.Message, ToastLength.Long).Show();
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures outside the save call, such as building the location,
                            // dismiss only the loading dialog and show the error in a toast and an
                            // alert, leaving the picker open.
                            AppActivity.RunOnUiThreadHelper.Execute(() =>
                            {
                                loadingDlg.Dismiss();
                                Toast.MakeText(guestActivity, ex.ToString(), ToastLength.Long).Show();
                                Console.WriteLine(ex.StackTrace);
                                new AlertDialog.Builder(guestActivity).SetTitle("Error").SetMessage(ex.Message).Show();
                            });
                            return;
                        }

                        // Reached after a save attempt, whether it succeeded or not, and closes
                        // both dialogs.
                        AppActivity.RunOnUiThreadHelper.Execute(() =>
                        {
                            loadingDlg.Dismiss();
                            directoryPicker.Dismiss();
                        });             
                    });
                };
                directoryPicker.Show(guestActivity.FragmentManager, "Directory picker dialog");
            }
            else 
            {
                if (cloudStorageConsumer is Drive365Consumer)
                {
                    // Drive365 consumers sign in through AppActivity.AuthenticateDrive365; the
                    // user info passed to the callback is not used here.
                    AppActivity.AuthenticateDrive365((Drive365Consumer)cloudStorageConsumer, (userInfo) => 
                        {
                            SaveAs(mppFile, cloudStorageConsumer);
                        }
                    );
                }
                else if(cloudStorageConsumer is ProjectConsumer && String.IsNullOrWhiteSpace(cloudStorageConsumer.config.authorizeUri))
                {                
                    // Project consumers with no authorize URI configured go through
                    // ShowProjectOnlineDialog instead of OAuth.
                    AppActivity.ShowProjectOnlineDialog(() => 
                        {
                            SaveAs(mppFile, cloudStorageConsumer);
                        }
                    );
                }
                else if (cloudStorageConsumer is SharepointConsumer)
                {
                    if (cloudStorageConsumer is SharepointConsumer && cloudStorageConsumer.config.authorizeUri == null)
                    {
                        // A SharePoint consumer without an authorize URI needs a server URL first;
                        // the prompt is prefilled with the last value stored under "serverField".
                        String server = AppActivity.appActivity.GetPreferences(FileCreationMode.Private).GetString("serverField", "");
                        AlertDialog.Builder builder = new AlertDialog.Builder(guestActivity);
                        builder.SetTitle("Sharepoint Online server");
                        builder.SetMessage("Type in the Sharepoint Online server URL");
                        EditText input = new EditText(guestActivity);
                        input.SetMaxLines(2);
                        input.Text = server;
                        builder.SetView(input);
                        builder.SetPositiveButton("Ok", (sender, e) =>
                        {
                            try
                            {
                                input.Text = input.Text.ToLower();
                                if (!input.Text.StartsWith("http"))
                                {
                                    input.Text = "https://" + input.Text;
                                }
                                // The normalized URL is stored before the server is set, so the
                                // next prompt shows it even if setting the server fails.
                                AppActivity.appActivity.GetPreferences(FileCreationMode.Private).Edit().PutString("serverField", input.Text).Commit();
                                AppActivity.SetSharepointConsumerServer(input.Text, cloudStorageConsumer as SharepointConsumer);
                                SaveAs(mppFile, cloudStorageConsumer);
                            }
                            catch (Exception ex)
                            {
                                // On failure, the "sharepoint" entry in AppActivity.clouds is
                                // replaced with a fresh consumer, so a later attempt starts from
                                // an unconfigured one.
                                AppActivity.clouds["sharepoint"] = new SharepointConsumer();
                                Toast.MakeText(guestActivity, "Invalid URL", ToastLength.Long).Show();
                            }
                        });
                        builder.SetNegativeButton("Cancel", (sender, e) => { });
                        builder.Show();
                    }
                    else
                    {
                        // SharePoint consumers that have an authorize URI use the OAuth dialog,
                        // with the same reset on failure.
                        OAuthDialog dialog = new OAuthDialog(cloudStorageConsumer);
                        dialog.onAuthGranted = () =>
                        {
                            try
                            {
                                SaveAs(mppFile, cloudStorageConsumer);
                            }
                            catch (Exception ex)
                            {
                                AppActivity.clouds["sharepoint"] = new SharepointConsumer();                                    
                                Toast.MakeText(guestActivity, "Invalid URL", ToastLength.Long).Show();
                            }
                        };
                        dialog.Show(guestActivity.FragmentManager, "OAuth Dialog");
                    }
                }
                else
                {
                    // Every other consumer signs in through the OAuth dialog and retries SaveAs
                    // when access is granted.
                    OAuthDialog dialog = new OAuthDialog(cloudStorageConsumer);
                    dialog.onAuthGranted = () =>
                    {
                        SaveAs(mppFile, cloudStorageConsumer);
                    };
                    dialog.Show(guestActivity.FragmentManager, "OAuth Dialog");
                }
            }
        }

        /// <summary>
        /// Runs afterConfirmation directly when editing is not allowed, no project is open or
        /// nothing has changed. Otherwise it runs after the user declines, or after a save
        /// succeeds.
        /// </summary>
        public static void SaveConfirmationDialog(Action afterConfirmation)
        {
            if (!AppActivity.CanEdit || AppActivity.MPPFile == null)
            {
                afterConfirmation?.Invoke();
                return;
            }

            if (AppActivity.ChangesWereMade)
            {
                // The confirmation dialog is not shown here; it is stored in
                // AppActivity.OnPermissionCallback, which is assigned before SaveOnExternalStorage
                // is called.
                AppActivity.OnPermissionCallback = () =>
                {
                    Android.App.Activity activity = AppActivity.GetActivity();
                    ConfirmationDialog confirmationDialog = new ConfirmationDialog()
                    {
                        Title = AppActivity.Internationalize("TASK_WARNING"),
                        Message = AppActivity.Internationalize("kConfirmation").Replace("%PROJECTNAME%", AppActivity.MPPFile.Project),
                        OnPositive = () =>
                        {
                            // With no current location, the user is sent to Save As, which
                            // receives the continuation.
                            if (AppActivity.CurrentFileLocation == null)
                            {
                                AppActivity.ShowSaveAsDialog(activity, () => { afterConfirmation?.Invoke(); });
                            }
                            else
                            {
                                ProjectViewer_android.Classes.Dialogs.LoadingDialog loadingDialog = new ProjectViewer_android.Classes.Dialogs.LoadingDialog();
                                loadingDialog.Show(activity.FragmentManager, "Loading dialog");

                                // An existing location is saved on the thread pool, as XML when
                                // IsXML is set and as MPP otherwise.
                                ThreadPool.QueueUserWorkItem((object state) =>
                                {
                                    try
                                    {
                                        ProjectFile.Save(AppActivity.MPPFile, AppActivity.CurrentFileLocation, AppActivity.MPPFile.IsXML ? "XML" : "MPP");

                                        // afterConfirmation runs only after a successful save; a
                                        // failure shows the message and stops there.
                                        AppActivity.RunOnUiThreadHelper.Execute(() => {

                                            Toast.MakeText(activity, AppActivity.Internationalize("kFile_SavedMsg"), ToastLength.Long).Show();

                                            afterConfirmation?.Invoke();

                                        });

                                    }
                                    catch (Exception ex)
                                    {
                                        AppActivity.RunOnUiThreadHelper.Execute(() =>  { Toast.MakeText(activity, ex.Message, ToastLength.Long).Show(); } );

                                    }

                                    // The loading dialog is dismissed whether the save succeeded
                                    // or failed.
                                    AppActivity.RunOnUiThreadHelper.Execute(() => {
                                        loadingDialog.Dismiss();
                                    });
                                });
                            }
                        },
                        OnNegative = () => { afterConfirmation?.Invoke(); }

                    };
                    confirmationDialog.Show(activity.FragmentManager, "confirmation dlg");
                };
                AppActivity.SaveOnExternalStorage();
            }
            else
            {
                afterConfirmation?.Invoke();
            }
        }
    }
}
