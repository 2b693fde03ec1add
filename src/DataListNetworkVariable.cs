/*
 * A custom network variable carries a list of SomeData records, each holding an int, a float and a
 * list of ulong values. WriteField writes a count and then each record's fields with its own
 * counted value list. ReadField consumes that same layout in the same order and rebuilds the list
 * from scratch. WriteDelta sends the whole list rather than a difference. ReadDelta reads nothing
 * from the buffer and only marks the variable dirty when keepDirtyDelta is set.
 */
using System.Collections.Generic;
using Unity.Netcode;

[System.Serializable]
public class DataListNetworkVariable : NetworkVariableBase
{
    public List<SomeData> SomeDataToSynchronize = new List<SomeData>();

    public override void WriteField(FastBufferWriter writer)
    {
        //Write the number of structures in our list to the buffer.
        var numStructsInList = SomeDataToSynchronize.Count;
        // Layout example: one record {5, 1.5f, [7, 9]} writes int 1, int 5, float 1.5, int 2,
        // ulong 7, ulong 9.
        writer.WriteValueSafe(numStructsInList);

        //Iterate through each structure
        foreach (var someDataStruct in SomeDataToSynchronize)
        {
            //Write data to the buffer
            writer.WriteValueSafe(someDataStruct.SomeIntData);
            writer.WriteValueSafe(someDataStruct.SomeFloatData);

            // The count variable is reused for the inner list size; the outer count is already
            // written, so overwriting it changes nothing on the wire.
            numStructsInList = someDataStruct.SomeListOfValues.Count;
            //Each structure's list also needs to be written
            //In this example, each structure has a list of values
            writer.WriteValueSafe(numStructsInList);

            //Iterate through each item and write the buffer values one by one.
            foreach (var listItem in someDataStruct.SomeListOfValues)
            {
                var value = listItem;
                writer.WriteValueSafe(value);
            }
        }
    }

    public override void ReadField(FastBufferReader reader)
    {
        //This is our local variable to see how many structures we need to read in and create.
        var numStructsInList = 0;

        //Read the number of structures about to be read and parsed into our SomeDataToSynchronize list
        reader.ReadValueSafe(out numStructsInList);

        //Clear the list
        SomeDataToSynchronize.Clear();

        //This is the count of items in our "SomeListOfValues"
        var sizeOfValueList = 0;
        //This is our individual readValue to populate our "SomeListOfValues"
        var someValueInList = 0ul;

        //Reading the buffer involves reading the buffer in the same order it was written
        for (int i = 0; i < numStructsInList; i++)
        {
            //This is our local variable for the SomeData structure we are going to read and parse the buffer into.
            var someDataReceived = new SomeData();

            // Fields must be read in exactly the write order (int, float, count, values), or every
            // following read shifts.
            reader.ReadValueSafe(out someDataReceived.SomeIntData);
            reader.ReadValueSafe(out someDataReceived.SomeFloatData);

            //For reading our "SomeListOfValues", we must first read the size of items to read
            reader.ReadValueSafe(out sizeOfValueList);

            //Clear the list
            someDataReceived.SomeListOfValues.Clear();

            //Now we read the individual values from the serialized buffer with the "sizeOfValueList"
            //noting that the buffer is still read and structured in order
            for (int j = 0; j < sizeOfValueList; j++)
            {
                // someValueInList is declared as 0ul so this read is typed ulong, matching
                // SomeListOfValues.
                reader.ReadValueSafe(out someValueInList);
                //For this example, we are directly adding to the list that will be used by someDataReceived.SomeListOfValues
                someDataReceived.SomeListOfValues.Add(someValueInList);
            }

            //Lastly we add someDataReceived into our SomeDataToSynchronize list.
            SomeDataToSynchronize.Add(someDataReceived);
        }
    }

    public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
    {
        if (keepDirtyDelta)
        {
            SetDirty(true);
        }
    }

    public override void WriteDelta(FastBufferWriter writer)
    {
        // Every delta carries the full list in WriteField's layout.
        WriteField(writer);
    }
}

[System.Serializable]
public class SomeData 
{
    public int SomeIntData;
    public float SomeFloatData;
    public List<ulong> SomeListOfValues = new List<ulong>();
}
