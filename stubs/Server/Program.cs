// Stand-in for the two servers SyvoLio talks to, on one port bound to 127.0.0.1: the mobile API under /api
// (MobileApi.cs) and the OpenID Connect sign-in server under /idp (SignIn.cs). Data comes from seed.json;
// what is posted is kept in memory. Start: dotnet SyvoLio.Server.dll --urls http://127.0.0.1:PORT
using System.Text.Json.Nodes;
using SyvoLio.Server;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
var signIn = new SignIn(seed);

// Every /api request needs a bearer access token issued by the sign-in stand-in.
app.Use(async (context, next) =>
{
    if (context.Request.Path.StartsWithSegments("/api"))
    {
        var user = signIn.UserOfAccessToken(context.Request.Headers.Authorization.ToString());
        if (user == null)
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            context.Response.Headers.WWWAuthenticate = "Bearer";
            return;
        }
        context.Items["user"] = user;
    }
    await next();
});

signIn.Map(app);
new MobileApi(seed).Map(app);
app.Run();
