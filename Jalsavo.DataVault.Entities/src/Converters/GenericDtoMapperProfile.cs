/*
 * Defines two-way AutoMapper maps between the domain entities and their generic DTO counterparts,
 * and exposes one lazily built shared IMapper over them. The entities covered are identifiable
 * records, hashes, vaults, measurement meta, metadata, tuples, sources, components, file info and
 * measurement data. Maps for derived types pull in their base map's member rules through
 * IncludeBase, so shared members are declared once. Nested members that need a type check
 * (metadata, environment, source, data) are filled in AfterMap callbacks that call the static
 * Mapper again. Measurement values cross as a JSON string plus the runtime type name, written with
 * settings built in the constructor and captured by the callback.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Jalsavo.DataVault.Entities.Base;
using Jalsavo.DataVault.Entities.Base.Helpers;
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.DataVault.Entities.Business.Meta;
using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.DataVault.Entities.Business.Vaults;

namespace Jalsavo.DataVault.Entities.Converters;

/// <summary>
/// AutoMapper Profiler defnitions for mapping all entities to their generic representations
/// </summary>
/// <remarks><para>
/// This complicated mapper is required due to the combination of two things:<br/>
/// 1. a lot of the classes that are mapped contain custom logic for serializing and deserializing<br/>
/// 2. inheritance (primarily base classes with diverging inheritance trees beyond that)
/// </para><para>
/// This means that while it is possible to get AutoMapper to map inherited properties, there is
/// a lot of configuration that is needed to get the expected behaviour out of the configuration.
/// </para><para>
/// Custom serializer behaviour requires no manual invocation, once configured:
/// </para><para>
/// Type serialization (primitive values):<br/>
///      - MeasurementData values are serialized with a StringEnumConverter (camel case),
///        to prettify enum values, and deserialized again using the stored value type name.
/// </para></remarks>
public class GenericDtoMapperProfile : Profile
{
    /// <summary>
    /// Holds the configured mapper once built, and stays null until Mapper is first read.
    /// </summary>
    private static IMapper? _mapper = null;

    /// <summary>
    /// Built on first read from a fresh configuration holding this profile, then reused. The
    /// AfterMap callbacks below call this property, so nested members go through this shared
    /// instance even when mapping started from another configuration.
    /// </summary>
    public static IMapper Mapper => _mapper ??= new MapperConfiguration(config =>
        {
            // Creating this configuration constructs the profile again, so the constructor body
            // also runs for the shared mapper's own copy.
            config.AddProfile<GenericDtoMapperProfile>();

            // Lets a null source collection map to null instead of AutoMapper's default of an
            // empty collection, so a null Components list, for example, comes across as null
            // rather than as an empty list.
            config.AllowNullCollections = true;
        })
        .CreateMapper();

    /// <summary>
    /// Registers every map in both directions. AutoMapper resolves IncludeBase links and nested
    /// maps when the configuration is built, so a map may refer to one registered later in this
    /// body.
    /// </summary>
    public GenericDtoMapperProfile()
    {
        // Used only when writing MeasurementData values. Null properties are left out of the JSON,
        // while default values such as 0 or false are still written.
        var serializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,

            Converters = { new StringEnumConverter()
            {
                // Enum values are written as camel-case names rather than numbers, so a member
                // named TemperatureHigh is written as "temperatureHigh".
                NamingStrategy = new CamelCaseNamingStrategy()
            }}
        };


        // Identifiable
        CreateMap<Identifiable, IdentifiableGenericDto>()
            .ForMember(target => target.Identifier,       member => member.MapFrom(source => source.Identifier))
            .ForMember(target => target.Version,          member => member.MapFrom(source => source.Version))
            .ForMember(target => target.SourceIdentifier, member => member.MapFrom(source => source.SourceIdentifier));

        // The reverse of the Identifiable map above. Derived maps in both directions reuse these
        // two through IncludeBase, so Identifier, Version and SourceIdentifier are declared only
        // here.
        CreateMap<IdentifiableGenericDto, Identifiable>()
            .ForMember(target => target.Identifier,       member => member.MapFrom(source => source.Identifier))
            .ForMember(target => target.Version,          member => member.MapFrom(source => source.Version))
            .ForMember(target => target.SourceIdentifier, member => member.MapFrom(source => source.SourceIdentifier));


        // HashData
        CreateMap<HashData, HashDataGenericDto>()
            .ForMember(target => target.Algorithm, member => member.MapFrom(source => source.Algorithm))
            .ForMember(target => target.Hash,      member => member.MapFrom(source => source.Hash));

        // Algorithm and Hash are copied one to one. The FileReferenceData maps resolve their
        // HashData member through this pair.
        CreateMap<HashDataGenericDto, HashData>()
            .ForMember(target => target.Algorithm, member => member.MapFrom(source => source.Algorithm))
            .ForMember(target => target.Hash,      member => member.MapFrom(source => source.Hash));


        // Vault
        CreateMap<Vault, VaultGenericDto>()
            .IncludeBase<Identifiable, IdentifiableGenericDto>()
            .ForMember(target => target.Owner, member => member.MapFrom(source => source.Owner))
            .ForMember(target => target.Name,  member => member.MapFrom(source => source.Name));

        // IncludeBase applies the Identifiable rules, so the identity members come back together
        // with Owner and Name.
        CreateMap<VaultGenericDto, Vault>()
            .IncludeBase<IdentifiableGenericDto, Identifiable>()
            .ForMember(target => target.Owner, member => member.MapFrom(source => source.Owner))
            .ForMember(target => target.Name,  member => member.MapFrom(source => source.Name));


        // Measurement Meta
        CreateMap<MeasurementMeta, MeasurementMetaGenericDto>()
            .IncludeBase<Identifiable, IdentifiableGenericDto>()

            .ForMember(target => target.MeasurementIdentifier, member => member.MapFrom(source => source.MeasurementIdentifier))
            .ForMember(target => target.MeasurementType,       member => member.MapFrom(source => source.MeasurementType))
            .ForMember(target => target.Timestamp,             member => member.MapFrom(source => source.Timestamp))
            .ForMember(target => target.SourceTimestamp,       member => member.MapFrom(source => source.SourceTimestamp))
            .ForMember(target => target.Index,                 member => member.MapFrom(source => source.Index))

            .ForMember(target => target.Name,       member => member.MapFrom(source => source.Name))
            .ForMember(target => target.Project,    member => member.MapFrom(source => source.Project))
            .ForMember(target => target.Batch,      member => member.MapFrom(source => source.Batch))
            .ForMember(target => target.Customer,   member => member.MapFrom(source => source.Customer))
            .ForMember(target => target.Comments,   member => member.MapFrom(source => source.Comments))
            .ForMember(target => target.Tags,       member => member.MapFrom(source => source.Tags))

            .ForMember(target => target.SearchableText, member => member.MapFrom(source => source.SearchableText))
            ;

        // Mirror of the forward meta map. Every listed member, including SearchableText, is copied
        // straight from the DTO with no conversion.
        CreateMap<MeasurementMetaGenericDto, MeasurementMeta>()
            .IncludeBase<IdentifiableGenericDto, Identifiable>()

            .ForMember(target => target.MeasurementIdentifier, member => member.MapFrom(source => source.MeasurementIdentifier))
            .ForMember(target => target.MeasurementType,       member => member.MapFrom(source => source.MeasurementType))
            .ForMember(target => target.Timestamp,             member => member.MapFrom(source => source.Timestamp))
            .ForMember(target => target.SourceTimestamp,       member => member.MapFrom(source => source.SourceTimestamp))
            .ForMember(target => target.Index,                 member => member.MapFrom(source => source.Index))

            .ForMember(target => target.Name,       member => member.MapFrom(source => source.Name))
            .ForMember(target => target.Project,    member => member.MapFrom(source => source.Project))
            .ForMember(target => target.Batch,      member => member.MapFrom(source => source.Batch))
            .ForMember(target => target.Customer,   member => member.MapFrom(source => source.Customer))
            .ForMember(target => target.Comments,   member => member.MapFrom(source => source.Comments))
            .ForMember(target => target.Tags,       member => member.MapFrom(source => source.Tags))

            .ForMember(target => target.SearchableText, member => member.MapFrom(source => source.SearchableText))
            ;


        // Measurement Metadata
        CreateMap<Metadata<MeasurementComponent>, MetadataGenericDto<MeasurementComponentGenericDto>>()
            .ForMember(target => target.Unit,     member => member.MapFrom(source => source.Unit))
            .ForMember(target => target.Accuracy, member => member.MapFrom(source => source.Accuracy))

            .AfterMap((source, target) =>
            {
                // Environment is set here rather than by a member rule. The type pattern also
                // rejects null, so a missing environment leaves the target's Environment
                // unassigned by this callback.
                if (source.Environment is MeasurementComponent environment)
                {
                    // Goes through the shared static Mapper, which applies the
                    // MeasurementComponent map below, including that component's own nested
                    // metadata, source and data.
                    target.Environment = Mapper.Map<MeasurementComponentGenericDto>(environment);
                }
            });

        // Unit and Accuracy copy directly, and Environment is restored afterwards from the DTO by
        // the same pattern used in the forward direction.
        CreateMap<MetadataGenericDto<MeasurementComponentGenericDto>, Metadata<MeasurementComponent>>()
            .ForMember(target => target.Unit,     member => member.MapFrom(source => source.Unit))
            .ForMember(target => target.Accuracy, member => member.MapFrom(source => source.Accuracy))

            .AfterMap((source, target) =>
            {
                if (source.Environment is MeasurementComponentGenericDto environment)
                {
                    // Turns the environment DTO back into a MeasurementComponent through the
                    // shared mapper and the component map defined below.
                    target.Environment = Mapper.Map<MeasurementComponent>(environment);
                }
            });


        // MeasurementComponentMetaTuple
        CreateMap<MeasurementComponentMetaTuple, MeasurementComponentMetaTupleGenericDto>()
            .ForMember(target => target.Meta,      member => member.MapFrom(source => source.Meta))
            .ForMember(target => target.Component, member => member.MapFrom(source => source.Component));

        // In both directions, Meta and Component are resolved through the MeasurementMeta and
        // MeasurementComponent maps registered in this profile.
        CreateMap<MeasurementComponentMetaTupleGenericDto, MeasurementComponentMetaTuple>()
            .ForMember(target => target.Meta,      member => member.MapFrom(source => source.Meta))
            .ForMember(target => target.Component, member => member.MapFrom(source => source.Component));


        // MeasurementSource
        CreateMap<MeasurementSource, MeasurementSourceGenericDto>()
            .ForMember(target => target.DeviceIdentifier, member => member.MapFrom(source => source.DeviceIdentifier))
            .ForMember(target => target.LocationName,     member => member.MapFrom(source => source.LocationName))
            .ForMember(target => target.Latitude,         member => member.MapFrom(source => source.Latitude))
            .ForMember(target => target.Longitude,        member => member.MapFrom(source => source.Longitude));

        // DeviceIdentifier, LocationName, Latitude and Longitude are copied unchanged in both
        // directions.
        CreateMap<MeasurementSourceGenericDto, MeasurementSource>()
            .ForMember(target => target.DeviceIdentifier, member => member.MapFrom(source => source.DeviceIdentifier))
            .ForMember(target => target.LocationName,     member => member.MapFrom(source => source.LocationName))
            .ForMember(target => target.Latitude,         member => member.MapFrom(source => source.Latitude))
            .ForMember(target => target.Longitude,        member => member.MapFrom(source => source.Longitude));


        // MeasurementComponent
        CreateMap<MeasurementComponent, MeasurementComponentGenericDto>()
            .IncludeBase<Identifiable, IdentifiableGenericDto>()

            .ForMember(target => target.Name,            member => member.MapFrom(source => source.Name))
            .ForMember(target => target.Timestamp,       member => member.MapFrom(source => source.Timestamp))
            .ForMember(target => target.SourceTimestamp, member => member.MapFrom(source => source.SourceTimestamp))
            .ForMember(target => target.Type,            member => member.MapFrom(source => source.Type))
            .ForMember(target => target.Components,      member => member.MapFrom(source => source.Components))
            .PreserveReferences()
            .ForMember(target => target.Components, opt => opt.NullSubstitute(null))
            .ForMember(target => target.SourceSignature, member => member.MapFrom(source => source.SourceSignature))
            .ForMember(target => target.Signature,       member => member.MapFrom(source => source.Signature))

            .AfterMap((source, target) =>
            {
                // Metadata, Source and Data are assigned after the member rules have run. Each
                // type pattern doubles as a null check, so a null source member is left unassigned
                // by this callback.
                if (source.Metadata is Metadata<MeasurementComponent> metadata)
                {
                    target.Metadata = Mapper.Map<MetadataGenericDto<MeasurementComponentGenericDto>>(metadata);
                }

                if (source.Source is MeasurementSource measurementSource)
                {
                    target.Source = Mapper.Map<MeasurementSourceGenericDto>(measurementSource);
                }

                // Data is tested against its runtime type, and each kind of measurement data is
                // mapped to its own DTO type through the shared mapper.
                if (source.Data is SingleMeasurementData singleMeasurementData)
                {
                    target.Data = Mapper.Map<SingleMeasurementDataGenericDto>(singleMeasurementData);
                }

                if (source.Data is FileReferenceData fileReferenceData)
                {
                    target.Data = Mapper.Map<FileReferenceDataGenericDto>(fileReferenceData);
                }

                if (source.Data is MeasurementData measurementData)
                {
                    target.Data = Mapper.Map<MeasurementDataGenericDto>(measurementData);
                }
            });

        // The reverse component map. Components map recursively through these component maps, and
        // PreserveReferences tracks instances already mapped in the current call, so a component
        // reached twice in the tree, or through a cycle, is mapped once and then reused.
        CreateMap<MeasurementComponentGenericDto, MeasurementComponent>()
            .IncludeBase<IdentifiableGenericDto, Identifiable>()

            .ForMember(target => target.Name,            member => member.MapFrom(source => source.Name))
            .ForMember(target => target.Timestamp,       member => member.MapFrom(source => source.Timestamp))
            .ForMember(target => target.SourceTimestamp, member => member.MapFrom(source => source.SourceTimestamp))
            .ForMember(target => target.Type,            member => member.MapFrom(source => source.Type))
            .ForMember(target => target.Components,      member => member.MapFrom(source => source.Components))
            .PreserveReferences()
            .ForMember(target => target.Components, opt => opt.NullSubstitute(null))
            .ForMember(target => target.SourceSignature, member => member.MapFrom(source => source.SourceSignature))
            .ForMember(target => target.Signature,       member => member.MapFrom(source => source.Signature))

            .AfterMap((source, target) =>
            {
                // The DTO side uses the same pattern: the runtime type of each nested DTO selects
                // the entity map, and null members leave the entity's Metadata, Source and Data
                // unassigned here.
                if (source.Metadata is MetadataGenericDto<MeasurementComponentGenericDto> metadataGenericDto)
                {
                    target.Metadata = Mapper.Map<Metadata<MeasurementComponent>>(metadataGenericDto);
                }

                if (source.Source is MeasurementSourceGenericDto measurementSourceGenericDto)
                {
                    target.Source = Mapper.Map<MeasurementSource>(measurementSourceGenericDto);
                }

                // Each data DTO type is mapped back to its matching entity type, so the restored
                // Value comes from the MeasurementData callback that each of these maps carries.
                if (source.Data is SingleMeasurementDataGenericDto singleMeasurementDataGenericDto)
                {
                    target.Data = Mapper.Map<SingleMeasurementData>(singleMeasurementDataGenericDto);
                }

                if (source.Data is FileReferenceDataGenericDto fileReferenceDataGenericDto)
                {
                    target.Data = Mapper.Map<FileReferenceData>(fileReferenceDataGenericDto);
                }

                if (source.Data is MeasurementDataGenericDto measurementDataGenericDto)
                {
                    target.Data = Mapper.Map<MeasurementData>(measurementDataGenericDto);
                }
            });


        // MeasurementData
        CreateMap<MeasurementData, MeasurementDataGenericDto>()
            .ForMember(target => target.ValueType, member => member.MapFrom(source => source.Value != null ? source.Value.GetType().FullName : null))
            .AfterMap((source, target) =>
            {
                // Value becomes a JSON string written with the constructor's settings, next to
                // ValueType from the member rule. For example, a boxed int gives a ValueType of
                // System.Int32, and a null Value gives a null ValueType.
                target.SerializedValue = TypeSerializationHelper.SerializeValue(source.Value, serializerSettings);
            });

        CreateMap<MeasurementDataGenericDto, MeasurementData>()
            .AfterMap((source, target) =>
            {
                // The stored type name drives deserialization, not the settings above.
                // SerializedValue and ValueType must therefore stay in step for a round trip to
                // restore a value of the same type.
                target.Value = TypeSerializationHelper.DeserializeValue(source.SerializedValue, source.ValueType);
            });

        // FileMetadata
        CreateMap<FileMetadata, FileMetadataGenericDto>()
            .ForMember(target => target.Author,  member => member.MapFrom(source => source.Author))
            .ForMember(target => target.Created, member => member.MapFrom(source => source.Created))
            ;

        // Author and Created are copied directly. The FileReferenceData maps use this pair for
        // their Metadata member.
        CreateMap<FileMetadataGenericDto, FileMetadata>()
            .ForMember(target => target.Author,  member => member.MapFrom(source => source.Author))
            .ForMember(target => target.Created, member => member.MapFrom(source => source.Created))
            ;


        // FileReferenceData
        CreateMap<FileReferenceData, FileReferenceDataGenericDto>()
            .IncludeBase<MeasurementData, MeasurementDataGenericDto>()
            .ForMember(target => target.FileIdentifier, member => member.MapFrom(source => source.FileIdentifier))
            .ForMember(target => target.Filename,       member => member.MapFrom(source => source.Filename))
            .ForMember(target => target.MimeType,       member => member.MapFrom(source => source.MimeType))
            .ForMember(target => target.HashData,       member => member.MapFrom(source => source.HashData))
            .ForMember(target => target.Metadata,       member => member.MapFrom(source => source.Metadata))
            ;

        // IncludeBase brings in the MeasurementData rules and callback, so Value is also restored
        // from SerializedValue and ValueType alongside the file fields.
        CreateMap<FileReferenceDataGenericDto, FileReferenceData>()
            .IncludeBase<MeasurementDataGenericDto, MeasurementData>()
            .ForMember(target => target.FileIdentifier, member => member.MapFrom(source => source.FileIdentifier))
            .ForMember(target => target.Filename,       member => member.MapFrom(source => source.Filename))
            .ForMember(target => target.MimeType,       member => member.MapFrom(source => source.MimeType))
            .ForMember(target => target.HashData,       member => member.MapFrom(source => source.HashData))
            .ForMember(target => target.Metadata,       member => member.MapFrom(source => source.Metadata))
            ;

        // FileBinaryData
        CreateMap<FileBinaryData, FileBinaryDataGenericDto>()
            .IncludeBase<FileReferenceData, FileReferenceDataGenericDto>()
            .ForMember(target => target.BinaryData, member => member.MapFrom(source => source.BinaryData))
            ;

        // Chains through the FileReferenceData and MeasurementData maps via IncludeBase, so the
        // file fields, the hash, the file metadata and the deserialized Value are restored along
        // with BinaryData.
        CreateMap<FileBinaryDataGenericDto, FileBinaryData>()
            .IncludeBase<FileReferenceDataGenericDto, FileReferenceData>()
            .ForMember(target => target.BinaryData, member => member.MapFrom(source => source.BinaryData))
            ;


        // SingleMeasurementData
        CreateMap<SingleMeasurementData, SingleMeasurementDataGenericDto>()
            .IncludeBase<MeasurementData, MeasurementDataGenericDto>();

        // Adds no members of its own. Both directions rely entirely on the MeasurementData member
        // rule and AfterMap callbacks inherited through IncludeBase.
        CreateMap<SingleMeasurementDataGenericDto, SingleMeasurementData>()
            .IncludeBase<MeasurementDataGenericDto, MeasurementData>();
    }
}
