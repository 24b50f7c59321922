// The start: does Unity's part. It opens the title scene and reads one command a line from
// standard input until it ends, running a frame after each (see Player).
using System;

public static class Program
{
    public static void Main()
    {
        Player.Start();
        string line;
        while( ( line = Console.ReadLine() ) != null )
        {
            try
            {
                Console.Write( Player.Run( line ) );
            }
            catch( Exception exception )
            {
                Console.WriteLine( "error: " + exception.Message );
            }
        }
    }
}
