using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.FSharp.Core;
using ParasitemiaUIControls;

namespace ParasitemiaUI.Validation
{
    public static class BindingFunctions
    {
        /// <summary>
        /// Holds while the image list has a selection inside the collection.
        /// </summary>
        public static FSharpFunc<object, bool> getCommandCanExecute(MainWindow win, List<SourceImage> images) {
            return FuncConvert.FromFunc<object, bool>(obj => {
                int selIndex = win.imgCollectionCtrl.lstImages.SelectedIndex;
                return selIndex > -1 && selIndex < images.Count;
            });
        }

        /// <summary>
        /// Renames the selected image to the text of txtImageName, while canExecute holds.
        /// </summary>
        public static TextChangedEventHandler txtImageName_TextChanged(MainWindow win, State.Model state, FSharpFunc<object, bool> canExecute) {
            return (sender, args) => {
                if (canExecute.Invoke(null)) {
                    state.sourceImages[win.imgCollectionCtrl.lstImages.SelectedIndex].name = win.txtImageName.Text;
                }
            };
        }
    }
}
