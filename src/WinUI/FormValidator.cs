/*
 * Checks of dialog input: a control passes a validator or gets the given message from the form's
 * error provider. Two validators are offered: the control has text, or the control's Tag holds
 * true (set by the form from its own check just before).
 */
using System;
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.WinUI
{
	/// <summary>
	/// Validation of form fields.
	/// </summary>
	public class FormValidator
	{
		/// <summary>
		/// Checks one control
		/// </summary>
		public delegate bool ControlValidator(Control control);

		private FormValidator()
		{
		}

		/// <summary>
		/// True, if the control holds text other than blanks
		/// </summary>
		public static bool HasTextValidator(Control control)
		{
			return control.Text.Trim().Length > 0;
		}

		/// <summary>
		/// True, if the control's Tag is the boolean true
		/// </summary>
		public static bool IsDataValid(Control control)
		{
			return control.Tag is bool && (bool)control.Tag;
		}

		/// <summary>
		/// Runs the validator on the control and shows the message at the control if it fails,
		/// or clears it if it passes.
		/// </summary>
		public static bool FieldIsValid(ErrorProvider errorProvider, Control control, string message, ControlValidator validator)
		{
			bool isValid = validator(control);
			errorProvider.SetError(control, isValid ? "" : message);
			return isValid;
		}
	}
}
