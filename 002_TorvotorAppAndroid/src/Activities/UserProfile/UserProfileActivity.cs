/*
 * Shows the logged-in user's profile and lets them edit name, surname, email, password and
 * language, and replace the profile photo. Two ScrollViews act as view mode and edit mode. Which
 * one is visible decides the mode everywhere. The action-bar button and Back both run
 * doUpdateViewLayout. Entering edit mode copies user data into the fields, and leaving it
 * validates and saves through doChange. A photo flows from the dialog to the camera or gallery,
 * then to OnActivityResult, which reads EXIF and starts a crop. The crop result is compressed,
 * uploaded and cached in TorvotorApp.WorkerPhoto. The static imageFile carries the camera output
 * file between these steps.
 */
namespace Torvotor.App.Android.Activities.UserProfile
{
    using System;
    using System.IO;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.Database;
    using global::Android.Graphics;
    using global::Android.Net;
    using global::Android.OS;
    using global::Android.Provider;
    using global::Android.Support.V4.App;
    using global::Android.Support.V4.View;
    using global::Android.Widget;
    using global::Android.Views;
    using global::Android.Views.InputMethods;

    using Torvotor.App.Android.Helpers;
    using Torvotor.App.Android.Controls;
    using Torvotor.Common.Logging;
    using Torvotor.Core.DataAccess.Model;
    using Torvotor.Core.Service.Impl;

    using Uri = global::Android.Net.Uri;

    [Activity(Label = "UserProfileActivity", Theme = "@style/Torvotor.App", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserProfileActivity : Activity
    {
        /// <summary>
        /// Marks the crop result in OnActivityResult. The camera uses Constants.CameraRequestCode
        /// and the gallery uses 0, and every code other than this one takes the same branch.
        /// </summary>
        private static readonly int CropImageRequestCode = 13;
        private const string UserPhotoFilename = "TorvotorProfile.jpg";

        /// <summary>
        /// Static, so it is read once when the type is first used and shared by every instance.
        /// </summary>
        public static Java.IO.File imageDir = ApplicationFileSystemHelper.ApplicationImagesFolder;
        /// <summary>
        /// Set by doGetPicture before the camera starts. A non-null value marks a result as coming
        /// from the camera rather than the gallery.
        /// </summary>
        public static Java.IO.File imageFile;

        /// <summary>
        /// Captured from the source picture before cropping and handed to compression after the
        /// crop returns. It is null when no file path could be found.
        /// </summary>
        private global::Android.Media.ExifInterface originalExif;

        private ScrollView viewUserProfile;
        private ScrollView editUserProfile;
        private LinearLayout changeUserPhoto;
        private RoundedImageView userPhoto;
        private TextView userName;
        private TextView userLogin;
        private TextView userEmail;
        private EditText currentPassword;
        private EditText newPassword;
        private EditText confirmPassword;
        private EditText newUserName;
        private EditText newUserSurname;
        private EditText newUserEmail;
        private Spinner newLanguage;
        private Dialog changeUserPictureDialog;
        private IMenu menuActionBar;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.UserProfile);

            this.customizeActionBar();

            this.changeUserPhoto = FindViewById<LinearLayout>(Resource.Id.choiceUserPhoto);
            this.changeUserPhoto.Click += this.doChangeUserPhoto;

            this.viewUserProfile = FindViewById<ScrollView>(Resource.Id.viewUserProfile);

            this.editUserProfile = FindViewById<ScrollView>(Resource.Id.editUserProfile);
            // Edit mode starts hidden, so the profile opens in view mode.
            this.editUserProfile.Visibility = ViewStates.Gone;

            // edit controls
            this.currentPassword = FindViewById<EditText>(Resource.Id.userCurrentPassword);
            this.newPassword = FindViewById<EditText>(Resource.Id.userNewPassword);
            this.confirmPassword = FindViewById<EditText>(Resource.Id.userConfirmPassword);
            this.newUserName = FindViewById<EditText>(Resource.Id.username);
            this.newUserSurname = FindViewById<EditText>(Resource.Id.usersurname);
            this.newUserEmail = FindViewById<EditText>(Resource.Id.email);
            this.newLanguage = FindViewById<Spinner>(Resource.Id.languageSpinner);

            // Filled from the same languages array that doUpdateViewLayout searches to preselect
            // the user's language.
            var adapter = ArrayAdapter.CreateFromResource(this, Resource.Array.languages, global::Android.Resource.Layout.SimpleSpinnerItem);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            this.newLanguage.Adapter = adapter;

            this.userPhoto = FindViewById<RoundedImageView>(Resource.Id.viewUserPhoto);

            // Fills the view-mode texts and the photo from the current user.
            this.retriveUserProfile();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The menu is kept because doUpdateViewLayout later swaps the button icon through it.
            this.menuActionBar = menu;

            // Cleared before inflating, so repeated calls do not add the edit menu twice.
            this.menuActionBar.Clear();

            this.MenuInflater.Inflate(Resource.Menu.edit, menuActionBar);

            var viewAction = menu.FindItem(Resource.Id.saveUserProfile).ActionView;
            var menuitemEdit = viewAction.FindViewById<ImageButton>(Resource.Id.actionbar_button);
            menuitemEdit.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.save_icon));
            // Tapping the action view's button toggles the mode. It does not call saveUserProfile
            // directly.
            menuitemEdit.Click += (sender, e) =>
            {
                this.doUpdateViewLayout();
            };

            return base.OnCreateOptionsMenu(this.menuActionBar);
        }

        public override void OnBackPressed()
        {
            // In edit mode, Back leaves edit mode without validating or saving, because it passes
            // false. Only in view mode does Back close the activity.
            if (this.viewUserProfile.Visibility != ViewStates.Visible)
            {
                this.doUpdateViewLayout(false);
                return;
            }

            base.OnBackPressed();
        }

        private void customizeActionBar()
        {
            this.ActionBar.Title = this.GetString(Resource.String.profile_title);
            this.ActionBar.SetDisplayHomeAsUpEnabled(true);
            this.ActionBar.SetIcon(Resource.Drawable.ic_launcher);
            this.ActionBar.SetDisplayUseLogoEnabled(true);
            // Turns off the up arrow that the earlier call enabled, so Home shows only the icon.
            this.ActionBar.SetDisplayHomeAsUpEnabled(false);
            this.ActionBar.SetDisplayShowHomeEnabled(true);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                {
                    Finish();
                    return true;
                }

                case Resource.Id.saveUserProfile:
                {
                    this.saveUserProfile();
                    return true;
                }

                default:
                {
                    return base.OnOptionsItemSelected(item);
                }
            }
        }

        private void saveUserProfile()
        {
            // Sends the current User object as it stands, reading none of the edit fields, and
            // then closes the screen.
            WorkerService.Instance.UpdateWorker(TorvotorApp.AppContext.User);

            this.Finish();
        }

        private void retriveUserProfile()
        {
            this.userName = FindViewById<TextView>(Resource.Id.viewUsername);
            this.userName.Text = string.Format("{0} {1}", TorvotorApp.AppContext.User.Name, TorvotorApp.AppContext.User.SureName);

            this.userLogin = FindViewById<TextView>(Resource.Id.viewUserLogin);
            this.userLogin.Text = TorvotorApp.AppContext.User.Login;

            this.userEmail = FindViewById<TextView>(Resource.Id.viewEmail);
            this.userEmail.Text = TorvotorApp.AppContext.User.Email;

            // From here on, the userEmail field refers to the language view, not the email view.
            this.userEmail = FindViewById<TextView>(Resource.Id.viewLanguage);
            this.userEmail.Text = TorvotorApp.AppContext.User.CultureCode;

            // When no photo is flagged, the image view keeps whatever the layout gives it.
            if (TorvotorApp.IsWorkerPhotoExists)
            {
                var bitmap = BitmapFactory.DecodeByteArray(TorvotorApp.WorkerPhoto, 0, TorvotorApp.WorkerPhoto.Length);
                this.userPhoto.SetImageBitmap(bitmap);
            }
        }

        private void doChangeUserPhoto(object sender, EventArgs e)
        {
            // The dialog is kept in a field so each choice handler can dismiss it.
            this.changeUserPictureDialog = DialogHelper.CreateChangeUserPictureDialog(this, new EventHandler(this.doGetPicture), new EventHandler(this.doSelectFromCollection));
            this.changeUserPictureDialog.Show();
        }

        private void doGetPicture(object sender, EventArgs e)
        {
            this.changeUserPictureDialog.Dismiss();

            // Now turn the camera on; the intent will wait for user to take pic
            imageFile = new Java.IO.File(imageDir, UserPhotoFilename);

            var camIntent = new Intent(MediaStore.ActionImageCapture);
            // With ExtraOutput set, the camera writes to the file. That is why OnActivityResult
            // reads imageFile rather than the returned data.
            camIntent.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(imageFile)); // pass the location the image to MediaStore's camera

            this.StartActivityForResult(camIntent, Constants.CameraRequestCode);
        }

        private void doSelectFromCollection(object sender, EventArgs e)
        {
            this.changeUserPictureDialog.Dismiss();

            var pictureIntent = new Intent();
            pictureIntent.SetType("image/*");
            pictureIntent.SetAction(Intent.ActionGetContent);

            this.StartActivityForResult(Intent.CreateChooser(pictureIntent, "Select photo"), 0);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                if (requestCode == CropImageRequestCode)
                {
                    // The crop result is read from the content URI in data.Data. A null intent
                    // means no crop result, so nothing changes.
                    if (data != null)
                    {
                        using (var input = this.ContentResolver.OpenInputStream(data.Data))
                        {
                            var bmp = BitmapFactory.DecodeStream(input);
                            this.updateUserPicture(bmp, this.originalExif);
                        }
                    }
                }
                else
                {
                    // A result that is not a crop, such as one from the camera or the gallery
                    // chooser, only proceeds when it is OK. A cancel skips straight to the reset
                    // below.
                    if (resultCode == Result.Ok)
                    {
                        Uri photoUri;
                        string photoPath;
                        if (imageFile != null)
                        {
                            // Photo from camera
                            photoPath = imageFile.Path;
                            photoUri = Uri.FromFile(imageFile);
                        }
                        else
                        {
                            // Selected photo
                            photoPath = this.getPathToImage(data.Data);
                            photoUri = data.Data;
                        }

                        // Gallery URIs that have no _data column give no path, and so no EXIF data:
                        // the picture is then kept as it is.
                        this.originalExif = string.IsNullOrEmpty(photoPath) ? null : new global::Android.Media.ExifInterface(photoPath);
                        // Starts the crop. Its result comes back to this method under
                        // CropImageRequestCode.
                        this.CropImageActyvity(photoUri);
                    }

                    // Reset after every result that is not a crop, whether it was OK or not.
                    imageFile = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure during decoding, path lookup, EXIF reading or upload is logged and
                // swallowed. The shown photo then stays as it was.
                ApplicationLogging.LogError("UserProfileActivity :: Error processing user picture", ex);
            }
        }

        /// <summary>
        /// Returns the _data column of the first row, or null when the query gives no cursor or an
        /// empty one. GetColumnIndexOrThrow throws if the column is missing. That exception reaches
        /// the catch in OnActivityResult.
        /// </summary>
        private string getPathToImage(Uri uri)
        {
            string path = null;
            var projection = new[] { MediaStore.Images.ImageColumns.Data };

            // The cursor is not managed by the activity, so closing it here is the only close.
            using (var cursor = this.ContentResolver.Query(uri, projection, null, null, null))
            {
                if (cursor != null)
                {
                    var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.ImageColumns.Data);
                    // An empty cursor gives no path.
                    if (cursor.MoveToFirst())
                        path = cursor.GetString(columnIndex);
                }
            }

            return path;
        }

        /// <summary>
        /// Compresses the bitmap, uploads the stream, then reads the same stream back to show and
        /// cache the exact uploaded bytes.
        /// </summary>
        private void updateUserPicture(Bitmap bmp, global::Android.Media.ExifInterface originalExif)
        {
            using (var stream = ImageHelper.GetCompressedImageStream(bmp, originalExif))
            {
                WorkerService.Instance.UpdateWorkerPhoto(stream, TorvotorApp.AppContext.User);

                var photoBytes = new byte[stream.Length];
                // Rewinds the stream, because compression and upload can leave the position
                // anywhere. Reading from the start gets the whole image.
                stream.Position = 0;
                stream.Read(photoBytes, 0, photoBytes.Length);

                var bitmap = BitmapFactory.DecodeByteArray(photoBytes, 0, photoBytes.Length);
                this.userPhoto.SetImageBitmap(bitmap);

                // Later reads of WorkerPhoto, such as in retriveUserProfile, get the new bytes.
                TorvotorApp.WorkerPhoto = photoBytes;
            }
        }

        private void CropImageActyvity(Uri imagePath)
        {
            // Asks a crop activity for a square (aspectX and aspectY of 1) output of 256 by 256
            // pixels.
            Intent cropIntent = new Intent("com.android.camera.action.CROP");
            cropIntent.SetDataAndType(imagePath, "image/*");
            cropIntent.PutExtra("crop", "true");
            cropIntent.PutExtra("aspectX", 1);
            cropIntent.PutExtra("aspectY", 1);
            cropIntent.PutExtra("outputX", 256);
            cropIntent.PutExtra("outputY", 256);
            cropIntent.PutExtra("return-data", true);

            // On the gallery path imageFile is null here, so the same fixed file in the images
            // folder is used as the crop output.
            imageFile = imageFile ?? new Java.IO.File(imageDir, UserPhotoFilename);
            cropIntent.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(imageFile));

            // Lets the crop app read the source URI, which on the gallery path belongs to another
            // app.
            cropIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            StartActivityForResult(cropIntent, CropImageRequestCode);
        }

        /// <summary>
        /// Toggles between view and edit mode. Passing false leaves edit mode without running
        /// doChange.
        /// </summary>
        private void doUpdateViewLayout(bool updateUserProfile = true)
        {
            // Hides the keyboard for whichever view has focus, so it does not stay over the other
            // mode.
            if (this.CurrentFocus != null)
            {
                var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
            }

            // Entering edit mode prefills the name, surname and email from the user and empties
            // all three password fields.
            if (this.viewUserProfile.Visibility == ViewStates.Visible)
            {
                // get current user information
                this.newUserName.Text = TorvotorApp.AppContext.User.Name;
                this.newUserSurname.Text = TorvotorApp.AppContext.User.SureName;
                this.newUserEmail.Text = TorvotorApp.AppContext.User.Email;
                this.currentPassword.Text = string.Empty;
                this.newPassword.Text = string.Empty;
                this.confirmPassword.Text = string.Empty;
                // The spinner starts at the user's language (stored in any case), so saving keeps it
                // unless another is picked.
                this.newLanguage.SetSelection(Math.Max(0, Array.FindIndex(this.Resources.GetStringArray(Resource.Array.languages),
                    language => language.Equals(TorvotorApp.AppContext.User.CultureCode, StringComparison.OrdinalIgnoreCase))));

                this.editUserProfile.Visibility = ViewStates.Visible;
                this.viewUserProfile.Visibility = ViewStates.Gone;

                var viewAction = this.menuActionBar.FindItem(Resource.Id.saveUserProfile).ActionView;
                var menuitemEdit = viewAction.FindViewById<ImageButton>(Resource.Id.actionbar_button);
                menuitemEdit.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.edit_icon));
            }
            else
            {
                // If validation fails, edit mode stays open with the error shown on the field.
                if (updateUserProfile && !this.doChange())
                {
                    return;
                }

                // Leaving edit mode sets the button back to save_icon.
                var viewAction = this.menuActionBar.FindItem(Resource.Id.saveUserProfile).ActionView;
                var menuitemEdit = viewAction.FindViewById<ImageButton>(Resource.Id.actionbar_button);
                menuitemEdit.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.save_icon));

                this.viewUserProfile.Visibility = ViewStates.Visible;
                this.editUserProfile.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Finishes and relaunches with the same intent, so the screen is rebuilt under the new
        /// language.
        /// </summary>
        private void restartActivity()
        {
             var intent = this.Intent;
             this.Finish();
             this.StartActivity(intent);
        }

        private bool doChange()
        {
            bool isDataValid = true;

            // The password is checked only when the current and new fields differ. Two equal
            // values, including both empty, skip the password change. If the current password is
            // typed and the new one is left empty, a correct current password still ends in the
            // confirm error.
            if (this.currentPassword.Text != this.newPassword.Text)
            {
                // The hash takes the login along with the typed password, and the result is
                // compared with the stored Password.
                string currentPasswordHashed = PasswordHashHelper.CreateHash(TorvotorApp.AppContext.User.Login, this.currentPassword.Text);
                if (currentPasswordHashed != TorvotorApp.AppContext.User.Password)
                {
                    this.currentPassword.Error = this.GetString(Resource.String.updateprofile_currentpassword_error);
                    isDataValid = false;
                }
                else if (string.IsNullOrEmpty(this.newPassword.Text) || this.newPassword.Text != this.confirmPassword.Text)
                {
                    this.confirmPassword.Error = this.GetString(Resource.String.updateprofile_confirmpassword_error);
                    isDataValid = false;
                }

                if (isDataValid)
                {
                    // The stored password is replaced with the hash of the new one.
                    TorvotorApp.AppContext.User.Password = PasswordHashHelper.CreateHash(TorvotorApp.AppContext.User.Login, this.newPassword.Text);
                }
            }

            // Name, surname, email and language are applied only when the password step passed or
            // was skipped.
            if (isDataValid)
            {
                TorvotorApp.AppContext.User.Name = this.newUserName.Text;
                TorvotorApp.AppContext.User.SureName = this.newUserSurname.Text;
                TorvotorApp.AppContext.User.Email = this.newUserEmail.Text;

                // change language
                string selectedLanguage = this.newLanguage.SelectedItem.ToString();
                if (!selectedLanguage.Equals(TorvotorApp.AppContext.User.CultureCode, StringComparison.OrdinalIgnoreCase))
                {
                    WorkerHelper.SetApplicationLanguage(this, this.newLanguage.SelectedItem.ToString());
                    // restartActivity returns at once, so the update and refresh below still run
                    // on this finishing instance.
                    this.restartActivity();
                }

                // Sends the whole User object, then refreshes the view-mode texts from it.
                WorkerService.Instance.UpdateWorker(TorvotorApp.AppContext.User);
                this.retriveUserProfile();
            }

            // True lets doUpdateViewLayout switch back to view mode.
            return isDataValid;
        }
    }
}
