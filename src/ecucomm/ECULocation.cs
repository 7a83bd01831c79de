/*
 * Describes one named location in an ECU by address and width. Its hash name is the name plus '-'
 * and Formatter.toHex2 of the ECU id. Its hash address packs the ECU id above a 16-bit address.
 */
using drarono.data;

namespace drarono.ecucomm
{
   /// 
   /// A specific location within an ECU, i.e. RPM, IAT
   /// 
   public class ECULocation
   {
      private int ecuid;
      private string name;   
      private string hashName = null;
      private int address;
      private int width;

      public string getHashName()
      {
         return hashName;
      }

      public string getName()
      {
         return name;
      }

      public int getAddress()
      {
         return address;
      }

      public int getWidth()
      {
         return width;
      }

      public virtual bool isAlias()
      {
         return false;
      }

      public int getHashAddr()
      {
         return getHashAddr(ecuid, address);
      }
      
      public ECULocation(int _ecuid, string _name, int _address, int _width)
      {
         ecuid = _ecuid;

         name = _name;
         address = _address;
         width = _width;
         hashName = getHashName(ecuid, name);
      }

      public virtual string getHashName(string _name)
      {
         return getHashName(ecuid, _name);
      }

      public static string getHashName(int _ecuid, string _name)
      {
         return _name + "-" + Formatter.toHex2(_ecuid);
      }

      public static int getHashAddr(int _ecuid, int _address)
      {
         // Example: ecuid 2 and address 0x10 give 131088; keys stay distinct while address is
         // below 65536.
         return _ecuid*65536+_address;
      }
   }
}
