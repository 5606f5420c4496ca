/*
 * Describes permission assignments as an update method plus a list of role, name and login-type
 * entries. Text attributes are turned into enums by string wrapper properties that fall back to a
 * default on bad input. The constants repeat the element and attribute names used by the
 * serialization attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
  public class SpPermissionsItem
  {
    /// <summary>
    /// Const members are static and are never serialized; their strings match the SPPermissions,
    /// SPPermission and attribute names used below.
    /// </summary>
    [XmlIgnore]
    public const string PermissionsNode = "SPPermissions";
    [XmlIgnore]
    public const string PermissionNode = "SPPermission";
    [XmlIgnore]
    public const string RoleTypeAttributeName = "RoleType";
    [XmlIgnore]
    public const string NameAttributeName = "Name";
    [XmlIgnore]
    public const string LoginTypeAttributeName = "LoginType";
    [XmlIgnore]
    public const string UpdateMethodAttributeName = "UpdateMethod";

    #region Properties
    [XmlIgnore]
    public PermissionUpdateMethod PermissionUpdateAction;

    [XmlAttribute("UpdateMethod")]
    public string UpdateActionString
    {
      get => PermissionUpdateAction.ToString();
      set
      {
        try
        {
          // Parsing is case-sensitive; null, empty or unknown text throws and is caught, giving
          // Append.
          PermissionUpdateAction = (PermissionUpdateMethod) Enum.Parse(typeof(PermissionUpdateMethod), value);
        }
        catch (Exception)
        {
          PermissionUpdateAction = PermissionUpdateMethod.Append;
        }
      }
    }
    #endregion Properties

    [XmlElement("SPPermission", typeof(SpPermission))]
    public List<SpPermission> Permissions { get; set; }
  }

  public class SpPermission
  {
    [XmlAttribute("RoleType")]
    public string RoleTypeString { get; set; }

    [XmlAttribute("Name")]
    public string Name { get; set; }

    public enum eLoginType
    {
      AD,
      SpGroup
    }

    [XmlAttribute("LoginType")]
    public string LoginTypeString
    {
      get => LoginType.ToString();
      set
      {
        try
        {
          // Uses the same fallback pattern: text that cannot be parsed gives AD, which matches the
          // field's initial value.
          LoginType = (eLoginType) Enum.Parse(typeof(eLoginType), value);
        }
        catch (Exception)
        {
          LoginType = eLoginType.AD;
        }
      }
    }

    [XmlIgnore]
    public eLoginType LoginType = eLoginType.AD;

    [XmlIgnore]
    public bool isValid
    {
      get
      {
        if (string.IsNullOrEmpty(RoleTypeString)) return false;
        if (string.IsNullOrEmpty(Name)) return false;
        return true;
      }
    }
  }
}
