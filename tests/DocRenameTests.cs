/*
 * Drives the app end to end against a temporary site folder that holds one library, Docs, with
 * three files. Each test gets a fresh folder and captures all console output. Open points the
 * client context at the site, defines the page's ctx script variable and starts a new App, then
 * optionally fills the find and replace boxes and presses the button. Assertions check the status
 * text box, the captured output and the files left on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Browser;
using DocRename;
using Microsoft.SharePoint.Client;
using Xunit;

namespace Tests;

// One class, as the stand-ins keep static state: xunit runs these one at a time.
public class DocRenameTests
{
    /// <summary>
    /// The folder's parent is the site, so Docs is the only library it holds.
    /// </summary>
    private readonly string docs = Directory.CreateTempSubdirectory().CreateSubdirectory("Docs").FullName;
    private readonly StringWriter output = new();

    public DocRenameTests()
    {
        foreach (var name in new[] { "Draft-1.txt", "draft-2.txt", "notes.txt" })
            System.IO.File.WriteAllText(Path.Combine(docs, name), name);
        // Captures both streams, so messages shown with MessageBox and script errors can be
        // asserted on.
        Console.SetOut(output);
        Console.SetError(output);
    }

    // Starts the app as example/ does; with find and replace, presses Rename.
    private MainPage Open(string library, string find = null, string replace = null)
    {
        ClientContext.Current = new ClientContext(Path.GetDirectoryName(docs));
        // With no library, ctx is left undefined, so the page gets no list name.
        HtmlPage.Window.Eval("var ctx = " + (library == null ? "undefined" : $"{{ listName: '{ClientContext.Current.Web.Lists.GetByTitle(library).Id}' }}"));
        var app = new App();
        app.Start();
        var page = (MainPage)app.RootVisual;
        if (find == null) return page;
        page.textBox1.Text = find;
        page.textBox2.Text = replace;
        page.button1.Press();
        return page;
    }

    [Fact]
    public void ShowsThePageLibrary() => Assert.Equal("Search/Replace in Docs", Open("Docs").textBox3.Text);

    [Fact]
    public void PageWithoutLibraryShowsNoList()
    {
        Open(null);
        Assert.Equal("No current list", output.ToString().Trim());
        // Missing hashes to an id that matches no folder, so retrieving the list fails and the
        // status text stays empty.
        Assert.Equal("", Open("Missing").textBox3.Text);
    }

    [Fact]
    public void RenamesMatchingFilesAndOverwritesNone()
    {
        var nl = Environment.NewLine;
        Assert.Equal($"Moved: draft-2.txt to final-2.txt{nl}Moved: Draft-1.txt to final-1.txt{nl}(refresh your list){nl}", Open("Docs", "draft", "final").textBox3.Text);
        // Renaming notes.txt to final-1.txt collides with the file the first rename made, so the
        // move is refused and the page falls back to its title.
        Assert.Equal("Search/Replace in Docs", Open("Docs", "notes", "final-1").textBox3.Text);
        Assert.Contains("final-1.txt' already exists", output.ToString());
        Assert.Equal(new[] { "final-1.txt", "final-2.txt", "notes.txt" }, Directory.GetFiles(docs).Select(Path.GetFileName).Order());
        // final-1.txt still holds the text of Draft-1.txt, which shows the refused move overwrote
        // nothing.
        Assert.Equal("Draft-1.txt", System.IO.File.ReadAllText(Path.Combine(docs, "final-1.txt")));
    }

    [Fact]
    public void UnhandledErrorIsReportedToThePage()
    {
        Open("Docs");
        // Docs is not a Guid, so the next App fails to parse the list id, and the test expects
        // that failure to reach the page as a script error.
        HtmlPage.Window.Eval("ctx.listName = 'Docs'");
        new App().Start();
        Assert.StartsWith("Script error: Unhandled Error in Silverlight Application Unrecognized Guid format.", output.ToString());
    }
}
