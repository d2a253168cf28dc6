// Stand-in for the company's image servers (images.example, userimages.example) and the internet check
// (www.msftncsi.com/ncsi.txt), which are out of reach here. The app reaches it through the http_proxy setting:
// it serves <folder>/<host>/<path> with 200 OK, or answers 404 Not Found.
// Usage: ImageServer 127.0.0.1:8089 stubs/ImageServer/www
var app = WebApplication.Create();
var folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "www");
app.Run(async context =>
{
    var file = Path.Combine(folder, context.Request.Host.Host, context.Request.Path.Value!.TrimStart('/'));
    if (File.Exists(file)) await context.Response.SendFileAsync(file);
    else context.Response.StatusCode = 404;
});
app.Run("http://" + (args.Length > 0 ? args[0] : "127.0.0.1:8089"));
