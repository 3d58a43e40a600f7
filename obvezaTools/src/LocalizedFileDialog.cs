/*
 * Translates into Russian the captions of inner parts of a file dialog, reaching them by
 * non-public field names through the ControlExtentions reflection helpers. Fields are looked up on
 * fdType rather than on fd's runtime type, so the caller chooses the class that declares them.
 * Menu items, buttons and headers are left unchanged when a lookup returns null or a caption does
 * not match.
 */
using System.Windows.Forms;

namespace obveza.Tools
{
    internal static class LocalizedFileDialog
    {
        internal static void localize(FileDialog fd, System.Type fdType)
        {
            // getFieldControl returns null when fdType has no such field or its value is not a
            // Control, and that skips this whole block.
            var mwfFileView = fd.getFieldControl(fdType, "mwfFileView");
            if (mwfFileView != null)
            {
                mwfFileView.getFieldMenuItem("menuItemView")?.setText("Вид");
                mwfFileView.getFieldMenuItem("smallIconMenutItem")?.setText("Мелкие значки");
                mwfFileView.getFieldMenuItem("tilesMenutItem")?.setText("Плитка");
                mwfFileView.getFieldMenuItem("largeIconMenutItem")?.setText("Крупные значки");
                mwfFileView.getFieldMenuItem("listMenutItem")?.setText("Список");
                mwfFileView.getFieldMenuItem("detailsMenutItem")?.setText("Таблица");
                mwfFileView.getFieldMenuItem("menuItemNew")?.setText("Создать");
                mwfFileView.getFieldMenuItem("newFolderMenuItem")?.setText("Создать папку");
                mwfFileView.getFieldMenuItem("showHiddenFilesMenuItem")?.setText("Показать скрытые файлы");
                // The pattern match also skips the loop when the field is missing or is not a
                // ColumnHeader array. Each header is matched by its exact English text, spaces
                // included, so " Name" changes but "Name" does not.
                if (mwfFileView.getFieldValue("columns") is ColumnHeader[] columns)
                    foreach (var column in columns)
                        switch (column.Text)
                        {
                            case " Name":        column.Text = " Имя";            break;
                            case "Size ":        column.Text = "Размер ";         break;
                            case " Type":        column.Text = " Тип";            break;
                            case " Last Access": column.Text = " Время доступа";  break;
                        }
            }

            var dirComboBox = fd.getFieldControl(fdType, "dirComboBox");
            if (dirComboBox != null)
            {
                // Each item object read from the combo box gets its non-public name field
                // overwritten; if the item's type has no name field, the item keeps its text.
                dirComboBox.setFieldOfField("recentlyUsedDirComboboxItem", "name", "Недавно использованные");
                dirComboBox.setFieldOfField("desktopDirComboboxItem",      "name", "Рабочий стол");
                dirComboBox.setFieldOfField("personalDirComboboxItem",     "name", "Персональный каталог");
                dirComboBox.setFieldOfField("myComputerDirComboboxItem",   "name", "Этот компьютер");
                dirComboBox.setFieldOfField("networkDirComboboxItem",      "name", "Сеть");
            }

            var popupButtonPanel = fd.getFieldControl(fdType, "popupButtonPanel");
            if (popupButtonPanel != null)
            {
                popupButtonPanel.getFieldControl("recentlyusedButton")?.setText("Недавно использованные");
                popupButtonPanel.getFieldControl("desktopButton")     ?.setText("Рабочий стол");
                popupButtonPanel.getFieldControl("personalButton")    ?.setText("Персональный каталог");
                popupButtonPanel.getFieldControl("mycomputerButton")  ?.setText("Этот компьютер");
                popupButtonPanel.getFieldControl("networkButton")     ?.setText("Сеть"); 
            }

            // Items are matched by their current English Text, so calling this again after
            // translation finds no match and changes nothing.
            var contextMenu = fd.getContextMenu(fdType, "menueToolBarButtonContextMenu");
            if (contextMenu != null)
                foreach (MenuItem mi in contextMenu.MenuItems)
                    switch (mi.Text)
                    {
                        case "Small Icon":  mi.Text = "Мелкие значки"; break;
                        case "Tiles":       mi.Text = "Плитка" ;       break;
                        case "Large Icon":  mi.Text = "Крупные значки";break;
                        case "List":        mi.Text = "Список";        break;
                        case "Details":     mi.Text = "Таблица";       break;
                    }
        }
    }
}
