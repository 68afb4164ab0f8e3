/*
 * Sets up an OWIN host. It builds a Web API configuration with Swagger docs and UI and with
 * attribute and convention routes, then registers middleware in this order: static files from
 * ./www, CORS for any origin, SignalR and Web API. Requests pass through middleware in
 * registration order, so an existing file under ./www is served before API routing is tried.
 */
using System;
using System.IO;
using System.Web.Http;
using Owin;
using Swashbuckle.Application;

namespace SYVEREL.Core
{
    public class Startup
    {
        public void Configuration(Owin.IAppBuilder appBuilder)
        {
            var config = new System.Web.Http.HttpConfiguration();

            config.EnableSwagger(c =>
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // The XML comments file is the assembly name plus ".XML" in the base directory;
                // for example, an assembly named Foo gives Foo.XML.
                string xmlName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".XML";
                string commentsFile = Path.Combine(baseDirectory, xmlName);

                c.SingleApiVersion("v2", "Albeno-PFR Api");
                c.IncludeXmlComments(commentsFile);
                c.PrettyPrint();
            }).EnableSwaggerUi();

            // Web API routes
            config.MapHttpAttributeRoutes();

            // Needs controller and action segments, while id can be left out; for example,
            // api/orders/list matches with no id.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = System.Web.Http.RouteParameter.Optional }
            );

            // An empty template matches only the site root path.
            config.Routes.MapHttpRoute(
                name: "BaseApi",
                routeTemplate: "",
                defaults: new { id = System.Web.Http.RouteParameter.Optional }
            );

            // A relative path resolves against the process working directory, not the base
            // directory used for the XML file.
            var physicalFileSys = new Microsoft.Owin.FileSystems.PhysicalFileSystem("./www");

            var functionalOptions = new Microsoft.Owin.StaticFiles.FileServerOptions
            {
                FileSystem = physicalFileSys
            };

            var options = functionalOptions;
            options.StaticFileOptions.FileSystem = physicalFileSys;
            // Files whose extension has no known content type are still served instead of getting
            // 404.
            options.StaticFileOptions.ServeUnknownFileTypes = true;

            appBuilder.UseFileServer(options);

            appBuilder.UseCors(Microsoft.Owin.Cors.CorsOptions.AllowAll);
            appBuilder.MapSignalR();
            appBuilder.UseWebApi(config);

            // Called after UseWebApi so the routes and Swagger setup are final before the first
            // request.
            config.EnsureInitialized();
        }
    }
}
