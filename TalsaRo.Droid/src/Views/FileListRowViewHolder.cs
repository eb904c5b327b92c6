/*
 * Keeps the text and image views of one file-list row together, and Update fills them with a file
 * name and a drawable resource id.
 */
using Android.Widget;
using Java.Lang;

namespace TalsaRo.Droid.Views
{
    public class FileListRowViewHolder : Object
    {
        public FileListRowViewHolder(TextView textView, ImageView imageView)
        {
            TextView = textView;
            ImageView = imageView;
        }

        public ImageView ImageView { get; private set; }

        public TextView TextView { get; private set; }

        public void Update(string fileName, int fileImageResourceId)
        {
            this.TextView.Text = fileName;
            this.ImageView.SetImageResource(fileImageResourceId);
        }
    }
}
