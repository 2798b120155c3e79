using System.Xml.Serialization;

namespace QuaviTra.Media;

/// <summary>
/// Kind of parameter set a media file holds.
/// </summary>
public enum ParameterType
{
    PCS,
}

/// <summary>
/// One media file: a medium with the correction factors for one product and calculation version.
/// </summary>
public class MediaCorrection
{
    public string ProductId { get; set; } = string.Empty;

    public int CalculationVersion { get; set; }

    public int EFCalculationVersion { get; set; }

    public ParameterType ParameterType { get; set; }

    public Medium Medium { get; set; } = new();

    public MediumParameter Parameter { get; set; } = new();
}

public class Medium
{
    public int Kennzahl { get; set; }

    public string Namestd { get; set; } = string.Empty;

    [XmlArrayItem("Name")]
    public MediumName[] Name { get; set; } = [];
}

public class MediumName
{
    public string Sprache { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;
}

public class MediumParameter
{
    public int Version { get; set; }

    [XmlArrayItem("Faktor")]
    public MediumFactor[] Faktor { get; set; } = [];
}

public class MediumFactor
{
    public double Wert { get; set; }
}

/// <summary>
/// Reads the media files (*.xml, root element MediaCorrection) of a folder.
/// </summary>
public static class MediaCorrectionsFactory
{
    /// <summary>
    /// The media of the folder that fit the product, both calculation versions and the parameter
    /// type. A missing folder or no files give an empty list; unreadable files are skipped.
    /// </summary>
    public static IReadOnlyCollection<MediaCorrection> GetSuitable(string folder, string productId, int calculationVersion,
        int efCalculationVersion, ParameterType parameterType)
    {
        var result = new List<MediaCorrection>();
        if (!Directory.Exists(folder))
        {
            return result;
        }

        var serializer = new XmlSerializer(typeof(MediaCorrection));
        foreach (var file in Directory.EnumerateFiles(folder, "*.xml"))
        {
            MediaCorrection media;
            try
            {
                using var stream = File.OpenRead(file);
                media = (MediaCorrection)serializer.Deserialize(stream)!;
            }
            catch (InvalidOperationException)
            {
                continue;
            }

            if (string.Equals(media.ProductId, productId, StringComparison.OrdinalIgnoreCase) &&
                media.CalculationVersion == calculationVersion &&
                media.EFCalculationVersion == efCalculationVersion &&
                media.ParameterType == parameterType)
            {
                result.Add(media);
            }
        }

        return result;
    }
}
