// Stand-in for the picture site's API server, which is not to be had: the calls the web program
// makes, answered from the data in memory in Store.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using PicSharp.Application.Contacts;
using PicSharp.ApiStub;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton<Store>();
builder.Services.AddCors();
builder.Services.AddEndpointsApiExplorer();
builder.Services.AddSwaggerGen();

var app = builder.Build();
// The upload comes from the site's pages in the browser, on another origin.
app.UseCors(cors => cors.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
app.UseSwagger();
app.UseSwaggerUI();

app.MapPost("/api/app/user/register", (InputUserDto input, Store store) => store.Register(input));
app.MapPost("/auth/login", (LoginInput input, Store store) =>
    store.Login(input.UserName, input.Password) is string token
        ? Results.Ok(new { tokenContent = token, refreshToken = Guid.NewGuid().ToString("N"), expires = DateTime.UtcNow.AddDays(1) })
        : Results.Unauthorized());
app.MapGet("/pics/{id}", (Guid id, Store store) =>
    store.Get(id) is Store.Picture pic ? Results.File(pic.Data, pic.ContentType) : Results.NotFound());

// Everything below answers for the user of the bearer token only.
var signedIn = app.MapGroup("").AddEndpointFilter(async (context, next) =>
{
    var user = context.HttpContext.RequestServices.GetRequiredService<Store>().UserOf(context.HttpContext.Request.Headers.Authorization);
    if (user == null)
    {
        return Results.Unauthorized();
    }
    context.HttpContext.Items["user"] = user;
    return await next(context);
});
string User(HttpContext http) => (string)http.Items["user"];

signedIn.MapGet("/api/app/album", (HttpContext http, Store store) => store.Albums(User(http)));
signedIn.MapGet("/api/app/pic", (HttpContext http, [AsParameters] SelectPicDto input, Store store) =>
    store.Find(User(http), input).Skip((input.Page - 1) * input.PageSize).Take(input.PageSize).Select(pic => pic.Dto));
signedIn.MapGet("/api/app/pic/count", (HttpContext http, [AsParameters] SelectPicDto input, Store store) => store.Find(User(http), input).Count);
signedIn.MapDelete("/api/app/pic/{id}", (HttpContext http, Guid id, Store store) => store.Remove(User(http), id));
signedIn.MapPost("/uploadimgs/{albumId}", async (HttpContext http, Guid albumId, Store store) =>
{
    var answer = new List<object>();
    foreach (var file in (await http.Request.ReadFormAsync()).Files.GetFiles("imgs"))
    {
        using var data = new MemoryStream();
        await file.CopyToAsync(data);
        var pic = store.Add(User(http), albumId, data.ToArray(), file.ContentType);
        if (pic == null)
        {
            return Results.NotFound();
        }
        answer.Add(new { id = pic.Id, name = file.FileName, status = "done", url = pic.Path, thumbUrl = pic.ThumblPath });
    }
    return Results.Ok(answer);
});

app.Run();

record LoginInput(string UserName, string Password);
