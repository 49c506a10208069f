/*
 * Starts the server-side Blazor site: it registers Razor pages, AntDesign, the HttpClient factory
 * and the API clients, then maps static assets, the Blazor hub and the _Host fallback.
 */
using AntDesign;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PicSharp.Blazor.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorPages();
builder.Services.AddServerSideBlazor();
builder.Services.AddAntDesign();
builder.Services.AddHttpClient();
builder.Services.AddApiClients();

var app = builder.Build();

app.MapStaticAssets();
app.MapBlazorHub();
app.MapFallbackToPage("/_Host");

app.Run();
