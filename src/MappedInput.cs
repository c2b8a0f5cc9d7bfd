/*
 * Holds the game's single InControl action set, created on the first call to Instance(). It
 * contains the Move and Pan direction pairs, a Zoom axis and six button actions listed in
 * m_AllActions. Construction creates every action and sets the rebinding rules. It then loads
 * bindings from the default file in streaming assets, followed by the player's mappings file in
 * persistent data when that file exists. SaveFile writes the current bindings through a temporary
 * file and PlatformSpecific.File.TmpSwap. LoadDefaults reapplies the shipped file.
 */
using System;
using System.IO;
using UnityEngine;
using InControl;
/// <summary>
/// This class defines the mapped input
/// </summary>
[Serializable]
public class MappedInput : PlayerActionSet
{
	private static MappedInput m_Instance;
	
	public PlayerAction m_Undo;
	public PlayerAction m_ResetLevel;
    public PlayerAction m_Menu;
	
	public PlayerAction m_Accept;
	public PlayerAction m_Cancel;
	
    public PlayerAction m_ChangeBird;

    public PlayerTwoAxisAction m_Move;
    public PlayerTwoAxisAction m_Pan;
    public PlayerOneAxisAction m_Zoom;
    private string DefFile;
    private string MappingsFile;

	/// <summary>
	/// Holds only the six button actions; Move, Pan and Zoom are not in it, so code iterating this
	/// array never sees them.
	/// </summary>
	public PlayerAction[] m_AllActions = new PlayerAction[6];
	
	private MappedInput ()
	{
        // Defaults live under streaming assets, which PlatformSpecific.File reads through
        // BetterStreamingAssets; player mappings live under persistent data in SavesDir.
        DefFile = Path.Combine(Application.streamingAssetsPath, "Mappings_default.dat");
        MappingsFile = PlatformSpecific.File.GetPersistentDataPath() + "/SavesDir/Mappings.dat";

		m_Move = CreateTwoAxisPlayerAction(CreatePlayerAction("Left"), CreatePlayerAction("Right"), CreatePlayerAction("Down"), CreatePlayerAction("Up"));
        m_Pan = CreateTwoAxisPlayerAction(CreatePlayerAction("Pan Left"), CreatePlayerAction("Pan Right"), CreatePlayerAction("Pan Down"), CreatePlayerAction("Pan Up"));
		m_Zoom = CreateOneAxisPlayerAction(CreatePlayerAction("Zoom In"), CreatePlayerAction("Zoom Out"));
		
		m_AllActions[0] = m_Undo = CreatePlayerAction("Undo");
        m_AllActions[1] = m_ChangeBird = CreatePlayerAction("Switch Bird");
		m_AllActions[2] = m_ResetLevel = CreatePlayerAction("Reset Level");
        m_AllActions[3] = m_Menu = CreatePlayerAction("Menu");
		
		m_AllActions[4] = m_Accept = CreatePlayerAction("Accept");
		m_AllActions[5] = m_Cancel = CreatePlayerAction("Cancel");
			
		// Both dead zones at 0.5 make each Move direction act as off below half deflection and
		// full above it.
		m_Move.LowerDeadZone = 0.5f;
		m_Move.UpperDeadZone = 0.5f;
				
        // While rebinding, a binding may be shared by several actions but not repeated within one
        // action, and each action is capped at three bindings.
        ListenOptions.AllowDuplicateBindingsPerSet = true;
        ListenOptions.RejectRedundantBindings = true;
        ListenOptions.MaxAllowedBindings = 3;
        // A rejected binding (a key the action already has) is removed from the action and
        // listening stops; the action keeps its other bindings.
        ListenOptions.OnBindingRejected = (PlayerAction playerAction, BindingSource binding, BindingSourceRejectionType rejectionType ) =>
			{
                Utility.Log("Reject: " + rejectionType.ToString() + " " + binding.Name +" "+ ( playerAction.FindBinding( binding ) != null ) );
                playerAction.StopListeningForBinding();
                foreach( var v in playerAction.Bindings )
                { Utility.Log("Binding: " + v.Name); }
                playerAction.RemoveBinding( binding );
                Utility.Log("After");
                foreach (var v in playerAction.Bindings)
                { Utility.Log("Binding: " + v.Name); }
			};
        // Pressing Escape while rebinding stops listening, and returning false keeps Escape from
        // being added as a binding.
        ListenOptions.OnBindingFound = (action, binding) =>
            {
                if (binding == new KeyBindingSource(Key.Escape))
                {
                    action.StopListeningForBinding();
                    return false;
                }

                return true;
            };
		
        // The defaults first, so a mappings file that cannot be read leaves them in place.
        LoadBindingsFromFile(DefFile);
        if (PlatformSpecific.File.Exists(MappingsFile))
        { LoadBindingsFromFile(MappingsFile); }
		
        // Logs bindings for the button actions only, since the axis actions are not in
        // m_AllActions.
        foreach (var v in m_AllActions)
        {
            Utility.Log("Action: " + v.Name);
            foreach (var b in v.Bindings)
            {
                Utility.Log("\tBinding: " + b.Name);
            }
        }

	}

    /// <summary>
    /// Changes only the live bindings; the mappings file stays as it is until SaveFile runs.
    /// </summary>
    public void LoadDefaults()
    {
        LoadBindingsFromFile(DefFile);
    }
	
	/// <summary>
	/// The file holds one length-prefixed string written by BinaryWriter, which InControl's Load
	/// parses. Any failure, including a missing file, is only logged.
	/// </summary>
	protected void LoadBindingsFromFile( string a_File )
	{
		Utility.Log("Having stab at loading: "+ a_File);
		try
        {
            Utility.Log("Exists:" + PlatformSpecific.File.Exists(a_File));
            using (Stream stream = PlatformSpecific.File.Open(a_File))
            {
                BinaryReader reader = new BinaryReader(stream);
                string decodedData = reader.ReadString();
                Load(decodedData);
            }
		}
		catch( Exception error )
		{
            Utility.Log("Mapped input:" + error.Message);
		}
	}
	
	/// <summary>
	/// Writing to the .tmp file first means an exception mid-write skips the swap and leaves the
	/// old mappings file in place. The bindings are also logged as text.
	/// </summary>
	public void SaveFile()
	{
        try
        {
            using (Stream strm = PlatformSpecific.File.CreateTmp(MappingsFile))
            {
                BinaryWriter writer = new BinaryWriter(strm);
                writer.Write(Save());
            }
            PlatformSpecific.File.TmpSwap(MappingsFile);
        }
        catch (Exception error)
        {
            Utility.Log("Mapped input Save:" + error.Message);
        }
        Utility.Log(Save());
	}
	
	public static MappedInput Instance()
	{
		if( m_Instance == null )
		{ m_Instance = new MappedInput(); }
		return m_Instance;
	}
}
