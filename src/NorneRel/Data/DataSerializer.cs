namespace NorneRel.Data
{	
	public class DataSerializer
	{
		private static IDataSerializer impl;
		
		private	DataSerializer () {}
		
		/// <summary>
		/// Gets the serializer.
		/// </summary>
		/// <returns>The serializer.</returns>
		public static IDataSerializer GetSerializer () {
			// Created lazily. SetSerializer(null) makes the next call fall back to a new JsonFX
			// serializer.
			if (impl == null) {
				impl = new JsonFXSerializer ();
			}
			return impl;
		}
		
		/// <summary>
		/// Sets the serializer engine.
		/// </summary>
		/// <param name="customImpl">Custom impl.</param>
		public static void SetSerializer (IDataSerializer customImpl) {
			impl = customImpl;
		}
	}
}
