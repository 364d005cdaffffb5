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

            // Two lists count as equal only when both are null, or both serialize to the same JSON,
            // so every site field is compared in order. The snapshot is an immutable deep copy, so
            // changes made later to the live list or its sites cannot alter it.
            var comparer = new ValueComparer<IReadOnlyList<PartnerSite>>(
                (a, b) => a == null ? b == null : b != null && JsonSerializer.Serialize(a, (JsonSerializerOptions)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions)null),
                l => JsonSerializer.Serialize(l, (JsonSerializerOptions)null).GetHashCode(),
                l => JsonSerializer.Deserialize<List<PartnerSite>>(JsonSerializer.Serialize(l, (JsonSerializerOptions)null), (JsonSerializerOptions)null).ToImmutableArray()
            );

            // Set on the property metadata after the conversion, so change tracking uses this
            // comparer.
            partnerSitesProperty.Metadata.SetValueComparer(comparer);
        }
    }
}
