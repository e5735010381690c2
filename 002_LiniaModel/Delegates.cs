namespace LiniaModel
{
    /// <summary>
    /// Represents the method that handles the renaming of an object.
    /// </summary>
    /// <param name="sender">The renamed object.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void ObjectRenameEventHandler(object sender, ObjectRenameEventArgs e);

    /// <summary>
    /// Represents the method that handles a change of a section.
    /// </summary>
    /// <param name="sender">The object whose section changed.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void SectionEventHandler(object sender, SectionEventArgs e);

    /// <summary>
    /// Represents the method that handles a change of the sections.
    /// </summary>
    /// <param name="sender">The object whose sections changed.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void SectionsEventHandler(object sender, SectionsEventArgs e);
}
