/*
 * Base class for the application's forms that binds each form to a presenter of type T and exposes
 * the form through IView. Setting Presenter stores the presenter and then calls the
 * InitializePresenter hook. When the form closes, the presenter is disposed before the handlers of
 * the form's own Closing event run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Evvador.Presenters.Interfaces;

namespace Evvador.AppShell
{
	public abstract class BaseForm<T> : Form, IView where T : class, IPresenter
	{
        public BaseForm()
        {
            // Hooks the inherited Closing event, which the new Closing event below hides, so that
            // every close disposes the presenter and raises the custom notification.
            base.Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
        }
	
		private void Form_Closing(object sender, CancelEventArgs e)
		{
			m_presenter.Dispose();
			
			if (m_closing != null)
			{
				m_closing();	
			}
		}
		
		// function Presenter
		// 1. holds the presenter
		// 2. initializes the presenter
		#region Presenter
		#region Fields and Properties
		protected T m_presenter = null;
		public IPresenter Presenter
		{
			get { return m_presenter; }
			set
			{
				// The as cast leaves the field null when the value is not a T.
				m_presenter = value as T;
				InitializePresenter();
			}
		}
		#endregion
				
		
		private ClosingHandler m_closing;
		/// <summary>
		/// Hides Form.Closing, so handlers added here get no sender or cancel arguments, and they
		/// run only after the presenter has been disposed.
		/// </summary>
		public new event ClosingHandler Closing
		{
			add { m_closing += value; }
			remove { m_closing -= value; }
		}
		#endregion
		
		
		#region Methods
		public virtual void InitializePresenter()
		{
		}
		#endregion
		
		
		// function Title
		// 1. holds the title
		#region Title
		#region Fields and Properties
		private string m_title = "Evvador";
		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}
		#endregion
		
		
		#region Methods
		/// <summary>
		/// Hides Form.ShowDialog rather than overriding it, so the caption is set from Title only
		/// when the call goes through a BaseForm reference.
		/// </summary>
		public new void ShowDialog()
		{
			this.Text = Title;
			base.ShowDialog();
		}
		#endregion
		#endregion
		

		// function Errors
		// 1. shows errors on the form
		#region Errors
		#region Methods
		protected void ShowErrors(Label label, List<string> errors)
		{
			label.Text = string.Empty;
			label.Text = GetErrorMessage(errors);
		}
		
		protected void ShowErrors(List<string> errors)
		{
			MessageBox.Show(GetErrorMessage(errors), "Evvador", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}
		
		/// <summary>
		/// Every message ends with a newline, so the list A, B gives "A\nB\n" and an empty list
		/// gives an empty string.
		/// </summary>
		private static string GetErrorMessage(List<string> errors)
		{
			StringBuilder builder = new StringBuilder("");
			foreach (string message in errors)
			{
				builder.Append(string.Format("{0}\n", message));
			}
			return builder.ToString();
		}
		#endregion
		#endregion
		
		
		// function Exceptions
		// 1. notifies the view of any exceptions thrown within the model
		#region Exceptions
		#region Methods
		public void ExceptionThrown(Exception ex)
		{
			MessageBox.Show(ex.Message);
		}

		void IView.Close()
		{
			this.Close();
		}
		
		void IView.Show()
		{
			base.Show();
		}
		
		bool IView.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}
		#endregion
		#endregion
	}
}
