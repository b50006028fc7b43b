/*
 * Copies extended properties from one item to another, then carries over last-modifier details and
 * adds a category. CopyExtendedProperties first calls ReadLastModificationTime, which reads the
 * source's stored modification time. That call may also stamp a version of zero on the target. It
 * then walks each source property, skipping, incrementing, overwriting or removing it on the
 * target. Finally it passes the time to CopyModifierDetails, which copies modifier data only when
 * the source has not changed since then. CopyModifierDetails then calls AddCategory on the source
 * item, and AddCategory uses HasMatchingCategory to decide whether a category is needed.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using Humanizer;

using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using System.Runtime.CompilerServices;

namespace ExMixedFolders
{
public partial class MixJob
{
    /// <summary>
    /// Copies every non-excluded extended property of source onto target. A failure on one property
    /// is caught and logged, so the loop continues with the next property. Nothing is saved here;
    /// the target is only changed in memory, apart from the move or update calls made by helper
    /// methods.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void CopyExtendedProperties(Item source, Item target, bool isPrimary)
    {
        DateTime lastModification;
        if (source != null && target != null)
        {
            // This must run before the loop, because it can set the version property on the target
            // that the loop later overwrites when the source has one.
            lastModification = ReadLastModificationTime(source, target);
            foreach (ExtendedProperty property in source.ExtendedProperties)
            {
                try
                {
                    if (property != null && property.Value != null)
                    {
                        // Both Myprop1 and Myprop2, and every property in the ExProperties.myguid
                        // property set, are never copied.
                        if (property.PropertyDefinition.Equals(Myprop1))
                        {
                            continue;
                        }
                        if (property.PropertyDefinition.Equals(Myprop2))
                        {
                            continue;
                        }
                        else if (property.PropertyDefinition.PropertySetId.HasValue && property.PropertyDefinition.PropertySetId.Value.Equals(ExProperties.myguid))
                        {
                            continue;
                        }
                        else if (property.PropertyDefinition.Equals(ExProperties.propVersion))
                        {
                            // The version is carried forward one higher, so a source value of 3 is
                            // written to the target as 4. A value that is not an Int32 makes the
                            // cast throw, and the general handler below logs it.
                            target.SetExtendedProperty(property.PropertyDefinition, (Int32)property.Value + 1);
                        }
                        else if (AddOrganizer2Appointments && (property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSubject) || property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagNormalizedSubject)))
                        {
                            continue;
                        }
                        else if (EwsIsEdited(target) && (target is EmailMessage || target is PostItem)
                            && (property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderAddressType)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderEmailAddress)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderFlags)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderIdStatus)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderName)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderSearchKey)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderSimpleDisplayName)
                            | property.PropertyDefinition.Equals(KnownExtendedProperties.Instance.PidTagSenderEntryId)))
                        {
                            continue;
                        }
                        else if (target.TryGetProperty(property.PropertyDefinition, out Object existing))
                        {
                            if (existing != null)
                            {
                                Type sourceType = property.Value.GetType();
                                Type targetType = existing.GetType();
                                String sourceText = property.Value.ToString();
                                String targetText = existing.ToString();
                                // An empty target string is compared as a single space. An empty
                                // source string therefore counts as different and is written
                                // again.
                                if (targetText == "") targetText = " ";
                                if (targetType != sourceType || sourceText != targetText)
                                {
                                    // String-typed properties are written as the source value's
                                    // text, and every other MAPI type is written as the original
                                    // object.
                                    if (property.PropertyDefinition.MapiType == MapiPropertyType.String)
                                    {
                                        target.SetExtendedProperty(property.PropertyDefinition, property.Value.ToString());
                                    }
                                    else
                                    {
                                        target.SetExtendedProperty(property.PropertyDefinition, property.Value);
                                    }
                                    continue;
                                }
                            }
                            else
                            {
                                // The target has the property but its value is null, so the source
                                // value is written unconditionally.
                                target.SetExtendedProperty(property.PropertyDefinition, property.Value);
                            }
                        }
                        else
                        {
                            target.SetExtendedProperty(property.PropertyDefinition, property.Value);
                        }
                    }
                    else
                    {
                        // The source property has a null value, so the target ends up without a
                        // value. If the target holds a value, writing null is tried first, and the
                        // property is removed if that write throws.
                        if (target.TryGetProperty(property.PropertyDefinition, out Object existing))
                        {
                            if (existing != null)
                            {
                                try
                                { target.SetExtendedProperty(property.PropertyDefinition, property.Value); }
                                catch { target.RemoveExtendedProperty(property.PropertyDefinition); }
                            }
                            else
                            {
                                target.RemoveExtendedProperty(property.PropertyDefinition);
                            }
                        }
                        else
                        {
                            target.RemoveExtendedProperty(property.PropertyDefinition);
                        }
                    }
                }
                catch (FormatException formatError)
                {
                    // The handler itself is wrapped, so a failure while remapping is logged
                    // instead of escaping the loop.
                    try
                    {
                        int? propertyId = property.PropertyDefinition.Id;
                        // For property id 33304, the text value is mapped onto an integer through
                        // the PR_ constants. For example, text equal to PR_SENSITIVITY_PRIVATE is
                        // written as 2, and any text not listed is written as 0.
                        if (propertyId == 33304)
                        {
                            string valueText = property.Value.ToString();
                            if (valueText == PR_SENSITIVITY_NORMAL)
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 0);
                            }
                            else if (valueText == PR_SENSITIVITY_PERSONAL)
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 1);
                            }
                            else if (valueText == PR_VALUE_5)
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 5);
                            }
                            else if (valueText == PR_SENSITIVITY_PRIVATE)
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 2);
                            }
                            else if (valueText == PR_SENSITIVITY_CONFIDENTIAL)
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 3);
                            }
                            else if (valueText == PR_VALUE_4)
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 4);
                            }
                            else
                            {
                                target.SetExtendedProperty(property.PropertyDefinition, 0);
                            }
                        }
                        else
                        {
                            // A FormatException on any other property is only logged.
                            Log(String.Format(PROP_MAYBE, formatError.ToString(), property.PropertyDefinition.ToString(), property.PropertyDefinition.Id), Logger.loglevel.error);
                        }

                    }
                    catch
                    {
                        Log(String.Format(PROP_THANG1, formatError.ToString(), property.PropertyDefinition.ToString(), property.PropertyDefinition.Id), Logger.loglevel.error);
                    }
                }
                catch (Exception error)
                {

                    Log(String.Format(PROP_THANG2, error.ToString(), property.PropertyDefinition.ToString(), property.PropertyDefinition.Id), Logger.loglevel.error);
                }


            }
            CopyModifierDetails(source, target, lastModification, isPrimary);
        }
        else
        {
            Log(String.Format("Item properties gathered in previous query are empty for an unknown reason, skipping", (source != null).ToString(), (target != null).ToString()), Logger.loglevel.error);
        }
    }

    /// <summary>
    /// Returns the source's stored modification time, or 1 January 1900 when it is missing, null or
    /// unreadable. As a side effect, a target whose source has no version property gets version 0.
    /// If that target is also not edited, it is moved without overwriting. Every failure is
    /// swallowed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    DateTime ReadLastModificationTime(Item source, Item target)
    {
        DateTime result;
        result = new DateTime(1900, 1, 1);
        try
        {
            Object value = null;
            Boolean found = source.TryGetProperty(ExProperties.propPidTagLastModificationTime, out value);
            Boolean hasValue = (value != null);
            if (found && hasValue)
            {
                // The result stays at the 1900 default unless the property is both present and
                // non-null.
                result = (DateTime)value;
            }
        }
        catch { }
        try
        {
            object version = null;
            Boolean missingVersion = !source.TryGetProperty(ExProperties.propVersion, out version);
            if (missingVersion)
            {
                target.SetExtendedProperty(ExProperties.propVersion, (Int32)0);
                Boolean notEdited = !EwsIsEdited(target);
                if (notEdited)
                {
                    MoveItem(target, ConflictResolutionMode.NeverOverwrite, 0);
                }
            }
        }
        catch { }
        return result;
    }

    /// <summary>
    /// Copies the last modifier name, the modifier display name and the modification time to the
    /// target. Each of the three is written in its own try, so one failing write does not stop the
    /// others.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void CopyModifierDetails(Item source, Item target, DateTime lastModification, bool isPrimary)
    {
        Object displayName;
        Boolean found;
        try
        {
            // The copy happens only if the source's last-modified time, moved back one minute, is
            // earlier than the stored time. For example, a LastModifiedTime of 10:00 gives 09:59,
            // which is earlier than a stored 09:59:30, so the copy goes ahead. With the 1900
            // default, a later modified time skips the copy.
            if (source.LastModifiedTime.AddMinutes(-1) < lastModification)
            {
                try
                {
                    if (!String.IsNullOrEmpty(source.LastModifiedName))
                    {
                        target.SetExtendedProperty(ExProperties.propLastModifier, source.LastModifiedName);
                    }
                }
                catch { }
                try
                {
                    // The display name is read from MAPI property 0x4039 as a string and copied
                    // only when it is a non-empty string.
                    Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition modifierNameDefinition = new ExtendedPropertyDefinition((int)0x4039, MapiPropertyType.String);
                    displayName = null;
                    found = source.TryGetProperty(modifierNameDefinition, out displayName);
                    if (found)
                    {
                        if (displayName is string && !String.IsNullOrEmpty(displayName.ToString()))
                        {
                            target.SetExtendedProperty(ExProperties.propLastModifierDisplayName, displayName);
                        }
                    }
                }
                catch { }
                try
                {
                    target.SetExtendedProperty(ExProperties.propPidTagLastModificationTime, source.LastModifiedTime);
                }
                catch { }
            }
        }
        catch { }
        // This runs whether or not the modifier details were copied, and it tags the source item
        // rather than the target.
        AddCategory(source, isPrimary);
    }

    /// <summary>
    /// Picks AddCategory1 for primary items and AddCategory2 otherwise. An empty choice does
    /// nothing. The category is added and the item updated only if none of the item's categories
    /// match the filter and the category is not already present. This way, repeated runs neither
    /// duplicate it nor call UpdateItem again.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void AddCategory(Item item, Boolean isPrimary)
    {
        String category;
        category = AddCategory1;
        if (!isPrimary)
        {
            category = AddCategory2;
        }
        if (String.IsNullOrEmpty(category))
        {
            return;
        }
        if (!HasMatchingCategory(item, isPrimary))
        {
            if (!item.Categories.Contains(category))
            {
                item.Categories.Add(category);
                UpdateItem(item);
            }
        }
    }

    /// <summary>
    /// Returns false when no filter patterns are set or no category matches. Primary items use
    /// pattern matching and others use the contains test. The loop stops at the first match.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool HasMatchingCategory(Item item, Boolean isPrimary)
    {
        Boolean matched = false;
        if (CategoryFilterPatterns != null)
        {
            foreach (String category in item.Categories)
            {
                if (isPrimary)
                {
                    matched = CategoryFilterPatterns.IfMatchPatternDoCategory(category);
                }
                else
                {
                    matched = CategoryFilterPatterns.ifContainsDoCategory(category);
                }
                if (matched)
                {
                    break;
                }
            }
        }
        return matched;
    }
}
}
