// Stand-in for the Skillz SDK's SkillzAndroid: only its random numbers (the rest is used on Android builds only).
public static class SkillzAndroid {
	public static class Random {
		private static readonly System.Random generator = new System.Random();

		/// <summary>
		/// A random number in [min, max).
		/// </summary>
		public static int Range(int min, int max) {
			return generator.Next(min, max);
		}
	}
}
