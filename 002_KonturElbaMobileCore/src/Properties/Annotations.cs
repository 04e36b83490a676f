/*
 * Declares marker attributes for static analysis, covering nullability, format-string methods,
 * purity, implicit use and ASP.NET MVC view and template references. None of them holds logic.
 * Each one only stores its constructor arguments, if it has any, and limits through AttributeUsage
 * where it may be placed.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Properties
{
  /// <summary>
  /// May mark methods, parameters, properties, delegates and fields, at most once per target, and
  /// is inherited by derived or overriding members.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate |
    AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
  public sealed class CanBeNullAttribute : Attribute
  {
  }

  /// <summary>
  /// Same placement rules as CanBeNullAttribute: at most once per target, and inherited.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate |
    AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
  public sealed class NotNullAttribute : Attribute
  {
  }

  /// <summary>
  /// Goes on a method or constructor and names, as a string, which of its parameters holds the
  /// format.
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class StringFormatMethodAttribute : Attribute
  {
    public StringFormatMethodAttribute(string formatParameterName)
    {
      FormatParameterName = formatParameterName;
    }

    public string FormatParameterName { get; private set; }
  }

  /// <summary>
  /// Parameter-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
  public sealed class InvokerParameterNameAttribute : Attribute
  {
  }

  /// <summary>
  /// Allowed on any target. The parameterless constructor chains to the bool one with true, so
  /// Required is true unless false is passed.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
  public sealed class LocalizationRequiredAttribute : Attribute
  {
    public LocalizationRequiredAttribute() : this(true)
    {
    }

    public LocalizationRequiredAttribute(bool required)
    {
      Required = required;
    }

    public bool Required { get; private set; }
  }

  /// <summary>
  /// Indicates that the value of the marked type (or its derivatives) cannot be compared using '==' or '!=' operators.
  /// There is only exception to compare with <c>null</c>, it is permitted.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, Inherited = true)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute
  {
  }

  /// <summary>
  /// May be applied several times to one class. It carries itself with typeof(Attribute), so the
  /// class it marks must derive from Attribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true), BaseTypeRequired(typeof(Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute
  {
    /// <summary>
    /// The type is stored as given; the NotNull mark adds no runtime check.
    /// </summary>
    public BaseTypeRequiredAttribute([NotNull] Type baseType)
    {
      BaseType = baseType;
    }

    [NotNull]
    public Type BaseType { get; private set; }
  }

  /// <summary>
  /// Parameter-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
  public sealed class InstantHandleAttribute : Attribute
  {
  }

  /// <summary>
  /// Method-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, Inherited = true)]
  public sealed class PureAttribute : Attribute
  {
  }

  // ReSharper disable UnusedMember.Global
  // ReSharper disable UnusedParameter.Local
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
  {
    /// <summary>
    /// The format argument is accepted but not stored, which is why the unused-parameter warning is
    /// disabled above. The same holds for the five location-format attributes that follow.
    /// </summary>
    public AspMvcAreaMasterLocationFormatAttribute(string format)
    {
    }
  }
  
  /// <summary>
  /// Assembly-level and repeatable, like the other location-format attributes.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
  {
    public AspMvcAreaPartialViewLocationFormatAttribute(string format)
    {
    }
  }

  /// <summary>
  /// Assembly-level and repeatable; the format is discarded.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
  {
    public AspMvcAreaViewLocationFormatAttribute(string format)
    {
    }
  }

  /// <summary>
  /// Assembly-level and repeatable; the format is discarded.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcMasterLocationFormatAttribute : Attribute
  {
    public AspMvcMasterLocationFormatAttribute(string format)
    {
    }
  }

  /// <summary>
  /// Assembly-level and repeatable; the format is discarded.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
  {
    public AspMvcPartialViewLocationFormatAttribute(string format)
    {
    }
  }

  /// <summary>
  /// Assembly-level and repeatable; the format is discarded.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcViewLocationFormatAttribute : Attribute
  {
    public AspMvcViewLocationFormatAttribute(string format)
    {
    }
  }

  /// <summary>
  /// Parameter-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcMasterAttribute : Attribute
  {
  }

  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates that this parameter is an MVC model type
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcModelTypeAttribute : Attribute
  {
  }

  /// <summary>
  /// Derives from PathReferenceAttribute and may mark a method or a parameter.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
  {
  }

  /// <summary>
  /// May mark a class or a method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class AspMvcSupressViewErrorAttribute : Attribute
  {
  }

  /// <summary>
  /// Parameter-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcDisplayTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// Parameter-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// Parameter-only marker with no data.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// Derives from PathReferenceAttribute and may mark a method or a parameter, like
  /// AspMvcPartialViewAttribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : PathReferenceAttribute
  {
  }

  /// <summary>
  /// May mark a parameter or a property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
  public sealed class AspMvcActionSelectorAttribute : Attribute
  {
  }

  /// <summary>
  /// May mark a parameter or a method, and is inherited.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute
  {
  }

  /// <summary>
  /// Marks a symbol that is used only implicitly, for example through reflection.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
  public sealed class UsedImplicitlyAttribute : Attribute
  {
    /// <summary>
    /// There is no parameterless constructor, so the flags always have to be given.
    /// </summary>
    public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
    {
      TargetFlags = targetFlags;
    }

    public ImplicitUseTargetFlags TargetFlags { get; private set; }
  }

  /// <summary>
  /// What an implicit use covers: the symbol itself, its members, or both.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Bit value 1.
    /// </summary>
    Itself = 1,
    /// <summary>
    /// Bit value 2.
    /// </summary>
    Members = 2,
    /// <summary>
    /// Combines both bits into the value 3.
    /// </summary>
    WithMembers = Itself | Members
  }

  /// <summary>
  /// Marks a parameter that holds a path to a file or folder; the ASP.NET MVC view attributes
  /// derive from it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public class PathReferenceAttribute : Attribute
  {
  }

  // ReSharper restore UnusedParameter.Local
  // ReSharper restore UnusedMember.Global
}
