// Stand-in for the game's website API: POST /api/auth/login?from=game answers a JWT for a known account.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class WebsiteApi
    {
        private readonly StandInAccounts accounts;
        private readonly StandInJwt jwt;

        public WebsiteApi(StandInAccounts accounts, StandInJwt jwt)
        {
            this.accounts = accounts;
            this.jwt = jwt;
        }

        public async Task HandleAsync(HttpContext context)
        {
            if (context.Request.Method != "POST" || context.Request.Path != "/api/auth/login")
            {
                Console.WriteLine("[api]  " + context.Request.Method + " " + context.Request.Path + " -> 404");
                context.Response.StatusCode = 404;
                return;
            }

            // The client sends its JSON as text/plain: read the body whatever its content type.
            string text;
            using (StreamReader reader = new StreamReader(context.Request.Body))
            {
                text = await reader.ReadToEndAsync();
            }

            StandInAccount account = null;
            string username = null;
            try
            {
                JObject body = JObject.Parse(text);
                username = (string)body["username"];
                account = accounts.FindByLogin(username, (string)body["password"]);
            }
            catch (Exception)
            {
            }

            object answer;
            if (account == null)
            {
                answer = new { status = "NOK" };
            }
            else
            {
                answer = new { status = "OK", result = new { jwt = jwt.Issue(account) } };
            }
            Console.WriteLine("[api]  login " + (username ?? "?") + " -> " + (account == null ? "NOK" : "OK"));
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(answer));
        }
    }
}
