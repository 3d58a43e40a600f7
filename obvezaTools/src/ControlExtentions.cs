using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace obveza.Tools
{
    public static class ControlExtentions
    {
        /// <summary>
        /// Looks only at instance non-public fields declared on this type. Returns null if the name
        /// is not found.
        /// </summary>
        public static FieldInfo getField(Type componentType, string componentFieldName)         // тип_компонента, имя_поля_компонента
        {
            return componentType.GetField(componentFieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
        }

        /// <summary>
        /// Searches the runtime type only, so a field declared on a base class gives null. Use the
        /// overload with componentType for that.
        /// </summary>
        public static object getFieldValue(this Component component, string componentFieldName) // компонент, имя_поля_компонента 
        {
            return getField(component.GetType(), componentFieldName)?.GetValue(component);
        }

        /// <summary>
        /// componentType lets the caller name the class that declares the field when it is a base
        /// class of the component.
        /// </summary>
        public static object getFieldValue(this Component component, Type componentType, string componentFieldName) // компонент, тип_компонента, имя_поля_компонента
        {
            return getField(componentType, componentFieldName)?.GetValue(component);
        }

        /// <summary>
        /// Null when the field is missing or holds something other than a Control.
        /// </summary>
        public static Control getFieldControl(this Component component, string componentFieldName) // компонент, имя_поля_компонента, являющегося Control-объектом 
        {
            return getFieldValue(component, componentFieldName) as Control;
        }

        public static Control getFieldControl(this Component component, Type componentType, string componentFieldName) // компонент, тип_компонента, имя_поля_компонента, являющегося Control-объектом
        {
            return getFieldValue(component, componentType, componentFieldName) as Control;
        }

        public static ContextMenu getContextMenu(this Component component, Type componentType, string componentFieldName) // компонент, тип_компонента, имя_поля_компонента, являющегося ContextMenu
        {
            return getFieldValue(component, componentType, componentFieldName) as ContextMenu;
        }

        /// <summary>
        /// Null when the field is missing or holds something other than a MenuItem.
        /// </summary>
        public static MenuItem getFieldMenuItem(this Component component, string componentFieldName) // компонент, имя_поля_компонента, являющегося MenuItem-объектом
        {
            return getFieldValue(component, componentFieldName) as MenuItem;
        }

        /// <summary>
        /// Returns the control so calls can be chained.
        /// </summary>
        public static Control setText(this Control control, string localizedText) // компонент, локализованное_свойство_Text_компонента
        {
            control.Text = localizedText;
            return control;
        }

        public static MenuItem setText(this MenuItem menuItem, string localizedText) // MenuItem-компонент, локализованное_свойство_Text_компонента
        {
            menuItem.Text = localizedText;
            return menuItem;
        }

        /// <summary>
        /// Returns the control so further setters can be chained after the action.
        /// </summary>
        public static Control setProperty(this Control control, Action<Control> setPropertyAction) // компонент, действие_установки_свойства_компонента
        {
            setPropertyAction.Invoke(control);
            return control;
        }

        /// <summary>
        /// Метод, устанавливает значение поля поля для компонента по имени (что) компонента, и имени поля (в какое)
        /// </summary>
        /// <param name="component">компонент, у которого устанавливается значение поля поля</param>
        /// <param name="componentFieldName">что: поле поля, у которого устанавливается значение</param>
        /// <param name="fieldOfFieldName">в какое: имя поля поля, у которого устанавливается значение</param>
        /// <param name="value">устанавливаемое значение</param>
        public static void setFieldOfField(this Component component, string componentFieldName, string fieldOfFieldName, Object value) 
        {
            // Throws NullReferenceException when the outer field is missing or null. A missing
            // inner field is skipped without error.
            var _component = component.getFieldValue(componentFieldName);
            getField(_component.GetType(), fieldOfFieldName)?.SetValue(_component, value);
        }
    }
}
