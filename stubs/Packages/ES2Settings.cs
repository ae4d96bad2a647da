// Stand-in for the save package's settings: whether a file is encrypted and with what password.
public class ES2Settings
{
	public bool encrypt;
	public string encryptionPassword;
}
