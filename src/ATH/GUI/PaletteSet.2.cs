namespace ATH.GUI {
	/// <summary>
	/// Raised with the palette set type and its new visibility.
	/// </summary>
	public delegate void PaletteSetStateChanged(PaletteSet.Type type, bool NewVisibilityValue);
}
