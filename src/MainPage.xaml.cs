/*
 * Renames documents in the root folder of the SharePoint list whose id the hosting page's script
 * exposes as ctx.listName, using a case-insensitive regular expression and replacement typed by
 * the user. On load, the list, its root folder and its file collection are queued and fetched in
 * one async query, and those loaded objects are kept in fields. The button handler then queues a
 * move for each matching file name and sends every move in a single ExecuteQueryAsync call,
 * reporting results in textBox3. The button therefore needs the load query to have finished first.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Microsoft.SharePoint.Client;
using System.Windows.Browser;
using System.Text;


namespace DocRename
{
    public partial class MainPage : UserControl
    {
        private ClientContext context;
        private Microsoft.SharePoint.Client.List searchList;
        private Folder folder;
        private FileCollection files;

        public MainPage()
        {
            InitializeComponent();
            context = ClientContext.Current;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            var formula = textBox1.Text;
            var replacement = textBox2.Text;
            var sb = new StringBuilder();
            try
            {
                // Only named groups capture, so with pattern "draft" and replacement "final",
                // "Draft-v1.docx" becomes "final-v1.docx". An invalid pattern throws here, before
                // anything is queued.
                var pattern = new Regex(formula, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
                // each file in the list's root folder
                for (int i = files.Count - 1; i >= 0; i--)
                {
                    var file = files[i];
                    var currentValue = file.Name;
                    if (pattern.IsMatch(currentValue))
                    {
                        var newValue = pattern.Replace(currentValue, replacement);
                        // The move is only queued; nothing reaches the server until
                        // ExecuteQueryAsync, so sb lists requested moves, not confirmed ones.
                        file.MoveTo(folder.ServerRelativeUrl + "/" + newValue, MoveOperations.None);
                        file.ListItemAllFields.Update();
                        sb.AppendFormat("Moved: {0} to {1}", currentValue, newValue);
                        sb.AppendLine();
                    }
                }
                // With no matches, textBox3 is later set to an empty string.
                if (sb.Length > 0)
                {
                    sb.Append("(refresh your list)");
                    sb.AppendLine();
                }
                // The success callback runs off the UI thread, so the text box is set through the
                // Dispatcher, as is the failure callback's message.
                context.ExecuteQueryAsync((o, args) => Dispatcher.BeginInvoke(() => textBox3.Text = sb.ToString()), (o, args) => Dispatcher.BeginInvoke(() => MessageBox.Show(args.Exception.Message)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // load the current list get it's folder and it's files.
            var oCtx = HtmlPage.Window.Eval(" if (typeof(ctx) != 'undefined' && typeof(ctx.listName) != 'undefined') { ctx.listName; } ");
            // The script yields null when the page defines no ctx.listName.
            if (oCtx == null)
            {
                MessageBox.Show("No current list");
                return;
            }
            var curList = oCtx.ToString();
            // A listName that is not a GUID string makes this constructor throw.
            searchList = context.Web.Lists.GetById(new Guid(curList));
            context.Load(searchList);
            folder = searchList.RootFolder;
            context.Load(folder);
            files = folder.Files;
            context.Load(files);
            // Title is readable only after the query completes, so it is read inside the callback.
            context.ExecuteQueryAsync((o, args) => Dispatcher.BeginInvoke(() => textBox3.Text = string.Format("Search/Replace in {0}", searchList.Title)), (o, args) => Dispatcher.BeginInvoke(() => MessageBox.Show(args.Exception.Message)));
        }
    }
}
