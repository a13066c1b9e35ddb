/*
 * Builds and runs the ASP.NET Core host: it registers controllers with Newtonsoft.Json, Swagger, a
 * PostgreSQL GeocodingDbContext, the two geocoding services and a memory cache, then sets up the
 * request pipeline and blocks in Run.
 */
using Microsoft.EntityFrameworkCore;
using GeocodingAPI.Database;
using GeocodingAPI.Services;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services.AddControllers()
            .AddNewtonsoftJson();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen();
        
        var connectionString = builder.Configuration.GetConnectionString("GeocodingDb");
        // Context and options are scoped, so the transient services resolved during one request
        // share that request's context.
        builder.Services.AddDbContext<GeocodingDbContext>(
            optionsBuilder => optionsBuilder.UseNpgsql(connectionString),
            ServiceLifetime.Scoped,
            ServiceLifetime.Scoped
            );

        builder.Services.AddTransient<IGeocodingWithNLPService, GeocodingWithNLPService>();
        builder.Services.AddTransient<IGeocodingService, GeocodingService>();
        builder.Services.AddMemoryCache();

        var app = builder.Build();

        if (app.Environment.IsDevelopment())
        {
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        app.UseHttpsRedirection();

        app.UseAuthorization();

        app.MapControllers();

        app.Run();
    }
}
