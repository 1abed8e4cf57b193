using UnityEngine;

/// <summary>
/// Attribute used to make a field be visible only if a bool field is true.
/// So the field with this attribute will be visible and editable only if the bool value is true.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property | System.AttributeTargets.Class | System.AttributeTargets.Struct, Inherited = true)]
public class ConditionalHideAttribute : PropertyAttribute
{
    #region Variables
    public string[] conditionalSourceFields;
    public bool hideInInspector;
    public bool inverse;
    #endregion

    #region Methods
    /// <summary>
    /// The source string may name several fields, separated by spaces.
    /// </summary>
    public ConditionalHideAttribute(string sourceFieldsAttribute)
    {
        setupArray(sourceFieldsAttribute);

        hideInInspector = false;
        inverse = false;
    }
    public ConditionalHideAttribute(string sourceFieldsAttribute, bool hideInInspector)
    {
        setupArray(sourceFieldsAttribute);
        
        this.hideInInspector = hideInInspector;
        inverse = false;
    }
    public ConditionalHideAttribute(string sourceFieldsAttribute, bool hideInInspector, bool inverse)
    {
        setupArray(sourceFieldsAttribute);
        
        this.hideInInspector = hideInInspector;
        this.inverse = inverse;
    }
    // -- Sets up the conditionnal source fields
    private void setupArray(string sourceFields)
    {       
        // Take out the spaces
        conditionalSourceFields = sourceFields.Split(' ');
    }
    #endregion
}
