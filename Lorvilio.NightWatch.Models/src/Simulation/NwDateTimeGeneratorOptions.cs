/*
 * Configures the date-time generator. The settable properties choose a mode and its parameters,
 * and the read-only Is properties decide which mode applies. The DisplayName, Category and
 * Browsable attributes control how a property grid shows the options, and JsonIgnore keeps the
 * derived flags out of JSON.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Models.Simulation.Generators;

namespace Lorvilio.NightWatch.Models.Simulation;

public class NwDateTimeGeneratorOptions : NwGeneratorOptionsBase
{
    /// <summary>
    /// When true, the first picked date is kept, and later values step forward from it.
    /// </summary>
    [DisplayName("Pick Value And Iterate")]
    public bool PickAndIterate { get; set; } = false;

    /// <summary>
    /// Step size in seconds for PickAndIterate; null means 10.
    /// </summary>
    [DisplayName("Pick Value And Iterate By Seconds")]
    public int? PickAndIterateSeconds { get; set; } = null;

    [Category("Between")]
    [DisplayName("Start Date")]
    public DateTime? StartDate { get; set; }


    [Category("Between")]
    [DisplayName("End Date")]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// ReferenceDate is required by all four of Future, Past, Soon and Recent.
    /// </summary>
    [Category("Future or Past")]
    [DisplayName("Reference Date")]
    public DateTime? ReferenceDate { get; set; }

    [Category("Future or Past")]
    [DisplayName("Years To Go Forward")]
    public int? YearsToGoForward { get; set; }

    [Category("Future or Past")]
    [DisplayName("Years To Go Backward")]
    public int? YearsToGoBackward { get; set; }


    [Category("Soon or Recent")]
    [DisplayName("Days To Go Forward")]
    public int? DaysToGoForward { get; set; }

    [Category("Soon or Recent")]
    [DisplayName("Days To Go Backward")]
    public int? DaysToGoBackward { get; set; }

    [JsonIgnore]
    [Browsable(false)]
    public bool IsBetween
    {
        get
        {
            // Equal start and end dates, or a start after the end, disable Between.
            return StartDate != null && EndDate != null && StartDate < EndDate;
        }
    }

    [JsonIgnore]
    [Browsable(false)]
    public bool IsFuture
    {
        get
        {
            return ReferenceDate != null && YearsToGoForward != null;
        }
    }

    [JsonIgnore]
    [Browsable(false)]
    public bool IsPast
    {
        get
        {
            return ReferenceDate != null && YearsToGoBackward != null;
        }
    }

    [JsonIgnore]
    [Browsable(false)]
    public bool IsSoon
    {
        get
        {
            return ReferenceDate != null && DaysToGoForward != null;
        }
    }

    [JsonIgnore]
    [Browsable(false)]
    public bool IsRecent
    {
        get
        {
            return ReferenceDate != null && DaysToGoBackward != null;
        }
    }

    /// <summary>
    /// Returns a new instance on each call, so changing it affects no other caller; every mode flag
    /// is false on it.
    /// </summary>
    public static NwDateTimeGeneratorOptions Default
    {
        get
        {
            return new NwDateTimeGeneratorOptions();
        }
    }
}
