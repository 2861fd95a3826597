/*
 * Base class for named configuration models. Each instance gets a fresh Guid, and its properties
 * are grouped by Category or hidden with Browsable(false) for a property grid. Display and
 * integration labels are derived from Name, DisplayName and ExternalId.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models;

public abstract class NamedModel
{
    /// <summary>
    /// Getter-only and virtual, so it stays null unless a subclass overrides it.
    /// </summary>
    [Browsable(false)]
    public virtual string type { get; }

    /// <summary>
    /// Especifica a ordem de exibição dos valores no Dashboard
    /// </summary>
    [Category("Definition")]
    public int DisplayOrder { get; set; }

    [Browsable(false)]
    public Guid Uid { get; set; }

    [Category("Definition")]
    public string Name { get; set; }

    [Category("Definition")]
    public string Description { get; set; }

    [Category("Definition")]
    public string DisplayName { get; set; }

    /// <summary>
    /// Falls back to Name when DisplayName is null, empty or whitespace.
    /// </summary>
    [JsonIgnore]
    public string DisplayText => string.IsNullOrWhiteSpace(DisplayName) ? Name : DisplayName;

    #region Integração
    [Category("Integration")]
    public string ExternalId { get; set; }

    [Category("Integration")]
    public string ExternalGroupCode { get; set; }

    [Category("Integration")]
    [JsonIgnore]
    public string NameAndExternalId => Name + (!string.IsNullOrWhiteSpace(ExternalId) ? "[" + ExternalId + "]" : "");

    #endregion
    public NamedModel()
    {
        // Every new instance gets a distinct Uid, but the public setter lets a later assignment
        // replace it.
        Uid = Guid.NewGuid();
    }

    public override string ToString()
    {
        // A blank Name makes ToString return the default type name instead.
        if (string.IsNullOrWhiteSpace(Name))
        {
            return base.ToString();
        }
        else
        {
            return Name;
        }
    }
}
