/*
 * Exercises the upload drawer and the album page against the in-process API. Each test signs a
 * user in, seeds pictures with SiteTest.Upload rather than through the page, then checks what the
 * page shows, and confirms deletions by asking the API for the count with PicsNum.
 */
using AntDesign;
using Bunit;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace PicSharp.Blazor.Tests
{
    public class PictureTests : SiteTest
    {
        [Fact]
        public async Task Upload_drawer_targets_the_picked_album_and_a_removed_file_deletes_its_picture()
        {
            var token = await SignIn();
            var site = Open("/");
            HeaderButton(site, "上传").Click();
            // The drawer renders after the click, so WaitForElement waits for the select's arrow
            // before it is clicked to open the options.
            site.WaitForElement(".ant-drawer .ant-select-arrow").Click();
            var option = site.WaitForComponent<SimpleSelectOption>().Instance;
            // A new user has only the album Store.Register creates, so it is the single option.
            Assert.Equal("默认相册", option.Label);

            site.Find(".ant-select-item-option").Click();
            // Picking the album switches the upload area's inline style to display:flex.
            site.WaitForAssertion(() => Assert.Contains("display:flex", site.Find(".upload").GetAttribute("style")));
            var upload = site.FindComponent<Upload>().Instance;
            // The option's value is the album id, so the action targets that album under PicUrl;
            // the header uses the bearer scheme that Store.UserOf accepts.
            Assert.Equal($"{PicUrl}/uploadimgs/{option.Value}", upload.Action);
            Assert.Equal("bearer " + token, upload.Headers["Authorization"]);

            // The file is posted outside the component, and its real answer is handed to
            // OnSingleCompleted as a successful file, as the Upload component does after posting.
            var answer = await Upload(token, 1);
            var file = new UploadFileItem { State = UploadState.Success, Response = answer };
            await site.InvokeAsync(() => upload.OnSingleCompleted.InvokeAsync(new UploadInfo { File = file }));
            var uploaded = JsonDocument.Parse(answer).RootElement[0];
            Assert.Equal(uploaded.GetProperty("id").GetString(), file.Id);
            Assert.Equal("http://localhost" + uploaded.GetProperty("thumbUrl").GetString(), file.Url);

            // OnRemove must answer true and delete the uploaded picture on the API side, leaving a
            // count of 0.
            Assert.True(await site.InvokeAsync(() => upload.OnRemove(file)));
            Assert.Equal(0, await PicsNum(token));
        }

        [Fact]
        public async Task Album_pages_through_the_pictures_and_an_album_button_starts_again_at_its_first_page()
        {
            var token = await SignIn();
            // Twelve pictures make two pages of 10 and 2: for page 2 the API skips (2 - 1) * 10 =
            // 10 and takes the remaining 2.
            var first = JsonDocument.Parse(await Upload(token, 12)).RootElement[0].GetProperty("url").GetString();
            var site = Open("/album");
            site.WaitForAssertion(() => Assert.Equal(10, site.FindAll(".picall").Count));
            Assert.Equal("共 12 条", site.Find(".ant-pagination-total-text").TextContent.Trim());
            Assert.Equal("http://localhost" + first, site.Find(".picall img").GetAttribute("src"));

            site.Find(".ant-pagination-item-2").Click();
            site.WaitForAssertion(() => Assert.Equal(2, site.FindAll(".picall").Count));

            var albumButton = site.Find(".select_album button");
            Assert.Equal("默认相册", albumButton.TextContent.Trim());
            // Clicking the album's button reloads from page one, so 10 pictures show again after
            // the 2 of page two.
            albumButton.Click();
            site.WaitForAssertion(() => Assert.Equal(10, site.FindAll(".picall").Count));
        }

        [Fact]
        public async Task Link_copies_the_picture_address_and_delete_removes_it()
        {
            var token = await SignIn();
            var path = JsonDocument.Parse(await Upload(token, 1)).RootElement[0].GetProperty("url").GetString();
            var site = Open("/album");
            site.WaitForAssertion(() => Assert.Single(site.FindAll(".picall")));

            // The first button copies PicUrl plus the picture's path through the copyUrl script
            // call, which Browser records in Clipboard.
            site.FindAll(".picbtn button")[0].Click();
            site.WaitForAssertion(() => Assert.Equal(new[] { PicUrl + path }, Browser.Clipboard));
            site.WaitForAssertion(() => Assert.Contains("已复制至剪贴板！", site.Find(".ant-message").TextContent));

            site.FindAll(".picbtn button")[1].Click();
            // WaitForAssertionAsync retries until the deletion has reached the API and the count
            // is 0.
            await site.WaitForAssertionAsync(async () => Assert.Equal(0, await PicsNum(token)));
        }
    }
}
