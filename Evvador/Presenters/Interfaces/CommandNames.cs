/*
 * Declares the delegates and enums shared by views and presenters, plus CommandNames, a fixed set
 * of named menu commands that compare by their name.
 */
namespace Evvador.Presenters.Interfaces
{
	public delegate void VoidHandler();
	public delegate void ClosingHandler();

	public enum GpsMode
	{
		Disabled,
		AutoConfig,
		ManualConfig
	}

	public enum WizardSteps
	{
		NotSet,
		Welcome,
		Gps,
		Maps,
		Services,
		Sms
	}

	public class CommandNames
	{
		public static CommandNames Chat = new CommandNames("Chat");
		public static CommandNames Follow = new CommandNames("Follow");

		private readonly string _name;

		private CommandNames(string name)
		{
			_name = name;
		}

		#region properties

		public string Name
		{
			get { return _name; }
		}

		#endregion properties

		/// <summary>
		/// Two instances are equal when their names are equal strings. The private constructor
		/// means instances come only from the static fields above.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as CommandNames;
			if (other == null)
			{
				return false;
			}

			return Equals(_name, other._name);
		}

		public override int GetHashCode()
		{
			return (_name == null ? 0 : _name.GetHashCode());
		}
	}
}
