/*
 * Builds one AutoMapper configuration from six mapping profiles and registers the resulting mapper
 * as a singleton in the service collection. It then registers string-to-point converters with
 * TypeSerializationHelper, keyed by type name. The converters go through a static helper, not the
 * container, so they are available once Register has run during service setup.
 */
using AutoMapper;
using HeadlessElements.Endpoints.AvailableDevices.Satellite;
using HeadlessElements.Endpoints.ConnectedDevices.Satellite;
using HeadlessElements.Endpoints.Lifecycle.Satellite;
using HeadlessElements.Endpoints.Scan.Satellite;
using HeadlessElements.Endpoints.SystemCheck;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Base.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace HeadlessElements.Business.Mapper;
public static class MapperRegistration
{
   public static void Register(IServiceCollection builderServices)
   {
      var mapperConfig = new MapperConfiguration(config =>
      {
         config.AddProfile<LifecycleMapperProfile>();
         config.AddProfile<SystemCheckDtoMapperProfile>();
         config.AddProfile<DeviceScanMapperProfile>();
         config.AddProfile<Entities.DeviceMapperProfile>();
         config.AddProfile<AvailableDeviceMapperProfile>();
         config.AddProfile<ConnectedDeviceMapperProfile>();
         // With this setting a null source collection maps to null instead of an empty collection.
         config.AllowNullCollections = true;
      });
      var mapper = mapperConfig.CreateMapper();
      // CreateMapper returns IMapper, so this is the instance that constructors asking for IMapper
      // receive.
      builderServices.AddSingleton(mapper);

      // The converters do not use the mapper, so their position after mapper creation does not
      // matter.
      AddCustomConverters();
   }

   private static void AddCustomConverters()
   {
       // Only reading is supported, and the writing direction throws. Input is "x,y", optionally
       // quoted: "\"3,4\"" gives Point(3, 4). A fractional part is rounded to the nearest integer,
       // and a missing comma throws IndexOutOfRangeException.
       TypeSerializationHelper.AddCustomSerializationByTypeName(
      "System.Windows.Point",
      (value) => throw new NotSupportedException("Converting from System.Windows.Point is not supported"),
      (serialized) =>
      {
          // Trim removes quotes only at the two ends, and any parts after the second are ignored,
          // so "1,2,3" gives Point(1, 2).
          var splits = serialized.Trim('"').Split(',');
          // On an exact midpoint Convert.ToInt32 rounds to the even integer, so "2.5,3.5" gives
          // Point(2, 4).
          return new Point(Convert.ToInt32(double.Parse(splits[0], CultureInfo.InvariantCulture)),
                           Convert.ToInt32(double.Parse(splits[1], CultureInfo.InvariantCulture)));
      });

      TypeSerializationHelper.AddCustomSerializationByTypeName(
         "System.Collections.Generic.List`1[[System.Windows.Point]]",
         (value) => throw new NotSupportedException("Converting from System.Collections.Generic.List`1[[System.Windows.Point]] is not supported"),
         (serialized) =>
         {
             // Expects a JSON array of pair strings, so ["1,2","3.4,5"] gives [Point(1, 2),
             // Point(3, 5)]. A JSON null gives an empty list.
             var pairStrings = JsonConvert.DeserializeObject<IEnumerable<string>>(serialized)?.ToList();
             if (pairStrings == null) return new List<Point>();
             return pairStrings.Select(pairString =>
                {
                   return pairString.Trim('"').Split(',');
                })
                .Select(pair =>
                {
                   return new Point(Convert.ToInt32(double.Parse(pair[0], CultureInfo.InvariantCulture)),
                                    Convert.ToInt32(double.Parse(pair[1], CultureInfo.InvariantCulture)));
                }).ToList();
         });

      TypeSerializationHelper.AddCustomSerializationByTypeName(
      "System.Windows.Point[]",
         (value) => throw new NotSupportedException("Converting from System.Windows.Point[] is not supported"),
         (serialized) =>
         {
             // Same parsing as the list form, but the result is an array. A JSON null gives an
             // empty array, and an element without a comma throws.
             var pairStrings = JsonConvert.DeserializeObject<string[]>(serialized);
             if (pairStrings == null) return Array.Empty<Point>();

             var points = new Point[pairStrings.Length];
             for (var i = 0; i < pairStrings.Length; i++)
             {
                var pairString = pairStrings[i];
                var pair = pairString.Trim('"').Split(',');
                points[i] = new Point(Convert.ToInt32(double.Parse(pair[0], CultureInfo.InvariantCulture)),
                                 Convert.ToInt32(double.Parse(pair[1], CultureInfo.InvariantCulture)));
             }

             return points;
          });
   }
}
