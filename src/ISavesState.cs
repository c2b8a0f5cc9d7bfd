/*
 * Save and Load take a BinaryWriter or BinaryReader by reference.
 */
using System.IO;

interface ISavesState
{
    void Save( ref BinaryWriter a_Sink );
    void Load( ref BinaryReader a_Source );
}
