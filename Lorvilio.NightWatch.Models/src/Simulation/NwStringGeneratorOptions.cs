/*
 * Options for the string generator: Prefix and Postfix sit in the Lorem String group and three
 * flags in the File System group. Default returns a new instance with all flags false and both
 * strings null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Simulation;

public class NwStringGeneratorOptions : NwGeneratorOptionsBase
{
    [Category("Lorem String")]
    public string Prefix { get; set; }

    [Category("Lorem String")]
    public string Postfix { get; set; }

    [Category("File System")]
    [DisplayName("File Name")]
    public bool AsFileName { get; set; } = false;

    [Category("File System")]
    [DisplayName("File Path")]
    public bool AsFilePath { get; set; } = false;

    [Category("File System")]
    [DisplayName("Directory Path")]
    public bool AsDirectory { get; set; } = false;

    public static NwStringGeneratorOptions Default
    {
        get
        {
            return new NwStringGeneratorOptions();
        }
    }
}
