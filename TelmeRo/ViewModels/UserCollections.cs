/*
 * Picks which combo box list to update; the start command updates all four.
 */
namespace TelmeRo.ViewModels
{
    /// <summary>
    /// Tag used by ComboBoxes to indicate the collection that is updated.
    /// </summary>
    public enum UserCollections
    {
        brands,
        calibers,
        conditions,
        primers
    } 
}
