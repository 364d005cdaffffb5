/*
 * Registers with AutoMapper how device DTOs become Device entities; members other than Name map by
 * AutoMapper's usual matching-name convention.
 */
using AccessControl.Data.Model;
using AutoMapper;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.ViewModels.Mappings
{
    public class DeviceSyncMappingProfile : Profile
    {
        public DeviceSyncMappingProfile()
        {
            CreateMap<DeviceDto, Device>()
                .ForMember(w => w.Name, cfg =>
                {
                    // A null source Name yields an empty string on the Device instead of null.
                    cfg.NullSubstitute(string.Empty);
                }
            );
        }
    }
}
