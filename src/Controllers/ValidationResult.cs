// created on 9.12.2004 at 15:57
namespace IXREFEN.ALRAVIA.Controllers 
{

	/// <summary>
	/// ValidationResult - stores the result of the validation and the error message if any
	/// </summary>
	public class ValidationResult 
	{

		/// <summary>
		/// Public constructor.
		/// </summary>
		public ValidationResult(bool isValid, string errorMessage) 
		{
			this.isValid = isValid;
			this.errorMessage = errorMessage;
		}

		/// <summary>
		/// Public property returning the error message.
		/// </summary>
		public string ErrorMessage 
		{
			get { return errorMessage; }
		}
        
		/// <summary>
		/// Public property returning inidcator whether the error occured or not.
		/// </summary>
		public bool IsValid 
		{
			get { return isValid; }
		} // IsValid

		private bool   isValid;
		private string errorMessage;

	} // ValidationResult
}
