// Stand-in for SharePoint's client object model over a folder, the site: each folder in it is a
// document library, named by its title, with the MD5 of that title for its id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.SharePoint.Client;

public enum MoveOperations { None, Overwrite }

public class ClientRequestFailedEventArgs : EventArgs
{
    public Exception Exception { get; init; }
}

public abstract class ClientObject
{
    internal abstract void Retrieve();
}

public class ClientContext(string webFullUrl)
{
    private readonly List<Action> requests = new();

    public static ClientContext Current { get; set; }
    public Web Web => new(this);
    internal string Url => webFullUrl;

    public void Load(ClientObject clientObject) => Request(clientObject.Retrieve);
    internal void Request(Action request) => requests.Add(request);

    // Runs, in order, what was asked since the last query; the first failure stops the rest.
    public void ExecuteQueryAsync(EventHandler succeeded, EventHandler<ClientRequestFailedEventArgs> failed)
    {
        // Runs the queued requests synchronously on the calling thread and calls succeeded or
        // failed before returning, unlike the Silverlight client object model, which sends the
        // batch to the server and raises the callback later on a background thread.
        var pending = requests.ToArray();
        requests.Clear();
        try
        {
            foreach (var request in pending) request();
        }
        catch (Exception ex)
        {
            failed(this, new ClientRequestFailedEventArgs { Exception = ex });
            return;
        }
        succeeded(this, EventArgs.Empty);
    }
}

public class Web(ClientContext context)
{
    public ListCollection Lists => new(context);
}

public class ListCollection(ClientContext context)
{
    public List GetById(Guid id) => new(context, id);
    public List GetByTitle(string title) => GetById(new Guid(MD5.HashData(Encoding.UTF8.GetBytes(title))));
}

public class List(ClientContext context, Guid id) : ClientObject
{
    public Guid Id => id;
    public string Title { get; private set; }
    public Folder RootFolder => field ??= new(this);
    internal ClientContext Context => context;

    internal override void Retrieve() => Title = Directory.GetDirectories(context.Url).Select(Path.GetFileName)
        .FirstOrDefault(title => context.Web.Lists.GetByTitle(title).Id == id) ?? throw new InvalidOperationException("List does not exist.");
}

public class Folder(List list) : ClientObject
{
    public string ServerRelativeUrl { get; private set; }
    public FileCollection Files { get; } = new(list);

    internal override void Retrieve()
    {
        list.Retrieve();
        ServerRelativeUrl = "/" + list.Title;
    }
}

public class FileCollection(List list) : ClientObject
{
    private File[] files = [];

    public int Count => files.Length;
    public File this[int index] => files[index];

    internal override void Retrieve()
    {
        list.Retrieve();
        files = Directory.GetFiles(Path.Combine(list.Context.Url, list.Title)).Order().Select(path => new File(list.Context, path)).ToArray();
    }
}

public class File(ClientContext context, string path)
{
    public string Name => Path.GetFileName(path);
    public ListItem ListItemAllFields => new(() => context.Request(() => System.IO.File.SetLastWriteTime(path, DateTime.Now)));

    public void MoveTo(string newUrl, MoveOperations flags) => context.Request(() =>
    {
        var target = Path.Combine(context.Url, newUrl.TrimStart('/'));
        System.IO.File.Move(path, target, flags == MoveOperations.Overwrite);
        path = target;
    });
}

public class ListItem(Action save)
{
    public void Update() => save();
}
