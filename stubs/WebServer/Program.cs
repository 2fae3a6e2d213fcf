// Stands in for the game's two web servers (analytics and level store): serves any host on 127.0.0.1:PORT, so the game reaches it through http_proxy.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

int port = int.Parse(args[0]);
WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
WebApplication app = builder.Build();
app.Run(async context => {
	if (context.Request.Method != "POST") { context.Response.StatusCode = 405; return; }
	string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
	// One key=value per form field, decoded, in the order sent.
	string fields = string.Join(" ", body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(pair => {
		int eq = pair.IndexOf('=');
		string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
		return WebUtility.UrlDecode(key) + "=" + WebUtility.UrlDecode(value);
	}));
	Console.Out.WriteLine(context.Request.Path + (fields.Length > 0 ? " " + fields : ""));
	Console.Out.Flush();
	await context.Response.WriteAsync(fields);
});
app.Run();
