using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using AccessControl.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace AccessControl.Data.Access.DatabaseContext.Configurations
{
    public class UserSettingConfiguration : IEntityTypeConfiguration<UserSetting>
    {
        /// <summary>
        /// Applies the configuration as soon as the object is constructed.
        /// </summary>
        public UserSettingConfiguration(EntityTypeBuilder<UserSetting> entity)
        {
            Configure(entity);
        }

        public void Configure(EntityTypeBuilder<UserSetting> entity)
        {
            // ==============================
            // PartnerSites collection conversion
            // ==============================
            var partnerSitesProperty = entity.Property(s => s.PartnerSites);

            // Stores the list as compact JSON text in one column. A null list maps to a null
            // column and back, never to an empty list.
            var converter = new ValueConverter<IReadOnlyList<PartnerSite>, string>(
                values => values != null
                    ? JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = false })
                    : null,
                json => json != null
                    ? JsonSerializer.Deserialize<List<PartnerSite>>(json, new JsonSerializerOptions())
                    : null
            );

            partnerSitesProperty.HasConversion(converter);

            // Two lists count as equal only when both are null, or both have the same length and
            // the same site identifiers in the same order; other site fields are not compared. The
            // snapshot is an immutable copy, so changes made later to the live list cannot alter
            // it.
            var comparer = new ValueComparer<IReadOnlyList<PartnerSite>>(
                (a, b) => a == null ? b == null : b != null && a.Count == b.Count && a.Zip(b).All(pair => pair.First.Id == pair.Second.Id),
                l => l.Aggregate(0, (aggregate, item) => HashCode.Combine(aggregate, item.GetHashCode())),
                l => l.ToImmutableArray()
            );

            // Set on the property metadata after the conversion, so change tracking uses this
            // comparer.
            partnerSitesProperty.Metadata.SetValueComparer(comparer);
        }
    }
}
