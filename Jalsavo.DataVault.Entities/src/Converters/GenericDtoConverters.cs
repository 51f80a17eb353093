/*
 * Converts vault, measurement meta, measurement component, component-meta tuple, hash and file
 * entities to and from their generic DTOs by delegating to one AutoMapper IMapper. The mapper is
 * built once from GenericDtoMapperProfile when the class is first used and is shared by every
 * method, so the mapping rules come from that profile. Each pair of methods here only fixes the
 * source and destination types of the call.
 */
using AutoMapper;
using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Base;
using Jalsavo.DataVault.Entities.Base.Helpers;
using Jalsavo.DataVault.Entities.Business;
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.DataVault.Entities.Business.Meta;
using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.DataVault.Entities.Business.Vaults;

namespace Jalsavo.DataVault.Entities.Converters;

public static class GenericDtoConverters {
    private static readonly MapperConfiguration _mapperConfiguration = new(config => {
        config.AddProfile<GenericDtoMapperProfile>();
        // AllowNullCollections makes a null source collection map to null rather than to an empty
        // collection.
        config.AllowNullCollections = true;
    });
    /// <summary>
    /// Static field initializers run in declaration order, so this must stay below
    /// _mapperConfiguration; moved above it, the type initializer would fail on a null
    /// configuration.
    /// </summary>
    private static readonly IMapper _mapper = _mapperConfiguration.CreateMapper();

    #region Vault

    /// <summary>
    /// Each ToGenericDto has a matching ToEntity; a round trip only restores the members that the
    /// profile maps in both directions.
    /// </summary>
    public static VaultGenericDto? ToGenericDto(this Vault vault) => _mapper.Map<Vault, VaultGenericDto>(vault);

    public static Vault? ToEntity(this VaultGenericDto vaultDto) => _mapper.Map<VaultGenericDto, Vault>(vaultDto);

    #endregion

    #region MeasurementMeta

    public static MeasurementMetaGenericDto? ToGenericDto(this MeasurementMeta measurementMeta)
        => _mapper.Map<MeasurementMeta, MeasurementMetaGenericDto>(measurementMeta);

    public static MeasurementMeta? ToEntity(this MeasurementMetaGenericDto measurementMetaDto)
        => _mapper.Map<MeasurementMetaGenericDto, MeasurementMeta>(measurementMetaDto);

    #endregion

    #region MeasurementComponent

    public static MeasurementComponentGenericDto? ToGenericDto(this MeasurementComponent measurementComponent)
        => _mapper.Map<MeasurementComponent, MeasurementComponentGenericDto>(measurementComponent);

    public static MeasurementComponent? ToEntity(this MeasurementComponentGenericDto measurementComponentDto)
        => _mapper.Map<MeasurementComponentGenericDto, MeasurementComponent>(measurementComponentDto);

    #endregion

    #region MeasurementComponentMetaTuple

    public static MeasurementComponentMetaTupleGenericDto? ToGenericDto(this MeasurementComponentMetaTuple measurementComponentMetaTuple)
        => _mapper.Map<MeasurementComponentMetaTuple, MeasurementComponentMetaTupleGenericDto>(measurementComponentMetaTuple);

    public static MeasurementComponentMetaTuple? ToEntity(this MeasurementComponentMetaTupleGenericDto measurementComponentMetaTupleDto)
        => _mapper.Map<MeasurementComponentMetaTupleGenericDto, MeasurementComponentMetaTuple>(measurementComponentMetaTupleDto);

    #endregion

    #region HashData

    public static HashDataGenericDto? ToGenericDto(this HashData hashData)
        => _mapper.Map<HashData, HashDataGenericDto>(hashData);

    public static HashData? ToEntity(this HashDataGenericDto dto)
        => _mapper.Map<HashDataGenericDto, HashData>(dto);

    #endregion

    #region FileMetadata

    public static FileMetadataGenericDto? ToGenericDto(this FileMetadata entity)
        => _mapper.Map<FileMetadata, FileMetadataGenericDto>(entity);

    public static FileMetadata? ToEntity(this FileMetadataGenericDto dto)
        => _mapper.Map<FileMetadataGenericDto, FileMetadata>(dto);

    #endregion

    #region FileReferenceData

    public static FileReferenceDataGenericDto? ToGenericDto(this FileReferenceData entity)
        => _mapper.Map<FileReferenceData, FileReferenceDataGenericDto>(entity);

    public static FileReferenceData? ToEntity(this FileReferenceDataGenericDto dto)
        => _mapper.Map<FileReferenceDataGenericDto, FileReferenceData>(dto);

    #endregion
}
