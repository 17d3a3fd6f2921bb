namespace AnySerialPort
{
	/// <summary>
	/// Defines the interface for configuration files.
	/// </summary>
	public interface IConfigurationManager
	{
		/// <summary>
		/// Creates a new key-value pair in the configuration file.
		/// </summary>
		/// <param name="key">The key to which the value is associated. This may not be null</param>
		/// <param name="val">The value to store. This must at least be serializable.</param>
		void AddValue(string key, object val);

		/// <summary>
		/// Determines whether the specified key exists.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns><c>true</c> if [contains] [the specified key]; otherwise, <c>false</c>.</returns>
		bool Exists(string key);

		/// <summary>
		/// Gets the value associated with the given key. If the key does not exist, <c>null</c> is returned.
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="key">The key to which the value is associated. This may not be null</param>
		/// <returns>The value for the given key. If the key could not be found, <c>null</c> will be returned. If the value type can't be casted
		/// to the value, <c>default(T)</c> will be returned.</returns>
		/// <exception cref="ArgumentNullException">If the key is <b>null</b></exception>
		T GetValue<T>(string key);

		/// <summary>
		/// Updates the value of the given key. If the key does not exist yet, the key will be created and assigned to the given value.
		/// </summary>
		/// <param name="key">The key to which the new value is associated. This may not be null.</param>
		/// <param name="val">The value to store. This must at least be serializable.</param>
		void SetValue(string key, object val);

		/// <summary>
		/// Removes the key and its value.
		/// </summary>
		/// <param name="key">The key you want to remove.</param>
		void Remove(string key);

		/// <summary>
		/// Loads the configuration values from the engine.
		/// </summary>
		void Load();

		/// <summary>
		/// Saves all configuration values to the engine.
		/// </summary>
		void Save();		
	}
}
