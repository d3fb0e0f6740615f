/*
 * Adds validation to presenters: subclasses return a list of error messages from Validate, and
 * IsValid passes any non-empty list to the screen's ValidationErrors and returns false.
 */
using System.Collections.Generic;
using Evvador.Presenters.Interfaces;

namespace Evvador.Presenters
{
	public abstract class ValidationPresenter<T> : PresenterBase<T> where T : IValidationView
	{
		#region constructors
		public ValidationPresenter( T screen ) : base( screen )
		{
		}
		#endregion

		#region validation methods
		protected abstract List<string> Validate();

		protected virtual bool IsValid()
		{
			List<string> errors = Validate();
			if( errors.Count == 0 ) return true;
			m_screen.ValidationErrors = errors;
			return false;
		}
		#endregion
	}
}
