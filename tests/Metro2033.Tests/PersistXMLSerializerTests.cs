/*
 * Saves a small probe type through PersistXMLSerializer and reads it back from files under the
 * data folder. Files are named after the type and the slot index, with "crypt" added for the
 * encrypted form. The tests check that saves are not plain text, that erasing one slot leaves the
 * others, and that a plain file is read when no encrypted one exists.
 */
using System.IO;
using Xunit;

public class SaveProbe
{
	public string Leader;
	public int Turn;
}

public class PersistXMLSerializerTests : GameTest
{
	/// <summary>
	/// Builds the path the serializer is expected to use: the Data folder under DataPath, the type
	/// name, the index, then "crypt" if encrypted.
	/// </summary>
	string SaveFile(int index, bool crypt) { return Path.Combine(DataPath, "Data", "SaveProbe" + index + (crypt ? "crypt" : "") + ".xml"); }

	[Fact]
	public void SavesEncryptedAndLoadsItBack()
	{
		PersistXMLSerializer.Save(new SaveProbe { Leader = "Artyom", Turn = 7 }, 1);

		Assert.True(PersistXMLSerializer.Exists<SaveProbe>(1));
		// The leader's name must not appear in the encrypted file's text.
		Assert.DoesNotContain("Artyom", File.ReadAllText(SaveFile(1, true)));
		var loaded = PersistXMLSerializer.Load<SaveProbe>(1);
		Assert.Equal("Artyom", loaded.Leader);
		Assert.Equal(7, loaded.Turn);
	}

	[Fact]
	public void EraseRemovesOnlyThatSlotAndLoadThenGivesNull()
	{
		PersistXMLSerializer.Save(new SaveProbe { Turn = 1 }, 1);
		PersistXMLSerializer.Save(new SaveProbe { Turn = 2 }, 2);

		PersistXMLSerializer.Erase<SaveProbe>(1);

		Assert.False(PersistXMLSerializer.Exists<SaveProbe>(1));
		Assert.Null(PersistXMLSerializer.Load<SaveProbe>(1));
		Assert.Equal(2, PersistXMLSerializer.Load<SaveProbe>(2).Turn);
	}

	[Fact]
	public void LoadsAPlainSaveWhenNoEncryptedOneExists()
	{
		Directory.CreateDirectory(Path.Combine(DataPath, "Data"));
		// Only the plain file is written here, so Exists and Load must find it without an
		// encrypted one.
		File.WriteAllText(SaveFile(3, false), "<?xml version=\"1.0\"?><SaveProbe><Leader>Miller</Leader><Turn>4</Turn></SaveProbe>");

		Assert.True(PersistXMLSerializer.Exists<SaveProbe>(3));
		Assert.Equal("Miller", PersistXMLSerializer.Load<SaveProbe>(3).Leader);
	}
}
