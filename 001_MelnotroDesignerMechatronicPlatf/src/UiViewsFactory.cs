/*
 * Exported through MEF as IUiViewsFactory, this factory builds the WPF views: the changes panel,
 * and dialog windows chosen by form type. Informative and error messages both reuse the
 * ErrorMessage window. An informative message always gets an untitled, auto-sized, fixed-size
 * layout with the details button hidden. An error message takes its caption from an ErrorMessageVM
 * and gets that compact layout only when the view model marks it as simple. A progress window only
 * receives the view model as its DataContext.
 */
using System.ComponentModel.Composition;
using Melnotro.Designer.Mechatronic.Contracts;
using Melnotro.Designer.Mechatronic.UI2.ViewModels;

namespace Melnotro.Designer.Mechatronic.Platform.WpfViews
{
	/// <summary>
	/// Class UiViewsFactory.
	/// </summary>
	[Export(typeof(IUiViewsFactory))]
	public class UiViewsFactory : IUiViewsFactory
	{
		#region IUiViewsFactory Members

		/// <summary>
		/// Creates the panel control.
		/// </summary>
		/// <returns>System.Object.</returns>
		public object CreatePanelControl()
		{
			return new MelnotroPanel();
		}

		/// <summary>
		/// Creates the UI dialog form.
		/// </summary>
		/// <param name="formType">Type of the form.</param>
		/// <param name="viewModel">The view model.</param>
		/// <returns>System.Object.</returns>
		public object CreateUiDialogForm(UiFormType formType, object viewModel)
		{
			switch (formType)
			{
				case UiFormType.InformativeMessage:
					return new ErrorMessage
					{
						DataContext = viewModel,
						Title = string.Empty,
						SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
						ResizeMode = System.Windows.ResizeMode.NoResize,
						DetailsButton = { Visibility = System.Windows.Visibility.Collapsed },
						MinHeight = 150,
						MinWidth = 250
					};
				case UiFormType.ErrorMessage:
					var dialog = new ErrorMessage();
					dialog.DataContext = viewModel;
					// With any other view model type the title is null, and the dialog keeps its
					// full, resizable layout with the details button.
					var dataContext = viewModel as ErrorMessageVM;
					dialog.Title = dataContext?.Caption;
					if (dataContext != null && dataContext.IsSimpleMessage)
					{
						dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
						dialog.ResizeMode = System.Windows.ResizeMode.NoResize;
						dialog.DetailsButton.Visibility = System.Windows.Visibility.Collapsed;
						dialog.MinHeight = 150;
						dialog.MinWidth = 250;
					}
					return dialog;
				case UiFormType.ProgressBar:
					return new Progress() { DataContext = viewModel };
			}
			// Any form type without a case here returns null, so callers must handle a null
			// result.
			return null;
		}
		#endregion
	}
}
