// Replacement for the EFCore.BulkExtensions package, which is not served here. It holds only the two
// extension methods that GeocodingService calls and hands both on to EF Core's own change tracker,
// so rows are inserted with ordinary INSERT statements rather than a bulk copy.
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace EFCore.BulkExtensions
{
    public static class DbContextBulkExtensions
    {
        /// <summary>Inserts the entities and saves them at once.</summary>
        public static void BulkInsert<T>(this DbContext context, IList<T> entities) where T : class
        {
            context.Set<T>().AddRange(entities);
            context.SaveChanges();
        }

        /// <summary>Saves every pending change of the context.</summary>
        public static void BulkSaveChanges(this DbContext context)
        {
            context.SaveChanges();
        }
    }
}
