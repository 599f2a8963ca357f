// Does the hosts' part: SharePoint's page and web part, the Silverlight plug-in, and the user.
// Usage: SITE [LIBRARY FIND REPLACE]; SITE is the folder that stands for the SharePoint site.
using System;
using System.Windows.Browser;
using DocRename;
using Microsoft.SharePoint.Client;

ClientContext.Current = new ClientContext(args[0]);
if (args.Length > 1)
    HtmlPage.Window.Eval($"var ctx = {{ listName: '{ClientContext.Current.Web.Lists.GetByTitle(args[1]).Id}' }};");
var app = new App();
app.Start();
var page = (MainPage)app.RootVisual;
Console.WriteLine(page.textBox3.Text);
if (args.Length > 3)
{
    page.textBox1.Text = args[2];
    page.textBox2.Text = args[3];
    page.button1.Press();
    Console.WriteLine(page.textBox3.Text);
}
app.Stop();
