using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Eweretta
{
  // Where the Resourcer(LoadMethod) constructor takes its resources from.
  public enum LoadMethod
  {
    FromCurrentCode,
    FromCallingCode
  }

  public class Resourcer
  {
    // Reflection support
    private Assembly asm;

    // This constructor takes path to file which should be used to load resources.
    // It can be path to your exe or path to dll.
    // Example:
    //   Resourcer resourcer = new Resourcer(@"c:\myExecutable.exe");
    public Resourcer(string containerFile)
    {
      if (!File.Exists(containerFile))
        throw new Exception("Specified file does not exist");
      asm = Assembly.LoadFrom(containerFile);
    }

    // This constructor takes just a hint: from which code to load resources.
    // Variant LoadMethod.FromCurrentCode means that resources will be loaded from
    // the assembly that contains this code. Any other variant means that resources
    // will be loaded from the assembly that calls this constructor.
    // Example:
    //   Resourcer resourcer = new Resourcer(LoadMethod.FromCallingCode);
    public Resourcer(LoadMethod loadMethod)
    {
      if (loadMethod == LoadMethod.FromCurrentCode)
        asm = Assembly.GetExecutingAssembly();
      else
        asm = Assembly.GetCallingAssembly();
    }

    // This constructor loads resources from the assembly that contains the given type.
    // Example:
    //   Resourcer resourcer = new Resourcer(typeof(ResourcerTestForm));
    public Resourcer(Type containedClass)
    {
      asm = Assembly.GetAssembly(containedClass);
    }

    // Load one image from container file.
    // Example:
    //   Image img = resourcer.LoadImage("kinozal.ico");
    public Image LoadImage(string imageFileName)
    {
      string resFullyQualifiedName = GetResourceFullName(imageFileName);
      if (resFullyQualifiedName == null)
        throw new Exception("Can not find " + imageFileName + " resource in container file");

      // load image
      Stream iStream = asm.GetManifestResourceStream(resFullyQualifiedName);
      return Image.FromStream(iStream);
    }

    // Load one icon from container file.
    // Example:
    //   Icon icon = resourcer.LoadIcon("kinozal.ico");
    public Icon LoadIcon(string iconFileName)
    {
      string resFullyQualifiedName = GetResourceFullName(iconFileName);
      if (resFullyQualifiedName == null)
        throw new Exception("Can not find " + iconFileName + " resource in container file");

      // load icon
      Stream iStream = asm.GetManifestResourceStream(resFullyQualifiedName);
      using (iStream) return new Icon(iStream);
    }

    // Load xml document from container file.
    // Example:
    //   XmlDocument xdoc = resourcer.LoadXML("kinozal.xml");
    public XmlDocument LoadXML(string xmlFileName)
    {
      string resFullyQualifiedName = GetResourceFullName(xmlFileName);
      if (resFullyQualifiedName == null)
        throw new Exception("Can not find " + xmlFileName + " resource in container file");

      // load xml document
      Stream iStream = asm.GetManifestResourceStream(resFullyQualifiedName);
      XmlDocument xdoc = new XmlDocument();
      using (iStream) xdoc.Load(iStream);
      return xdoc;
    }

    // Return Stream object which allows to read resource. 
    // When object is returned all you can use the same as you use with file:
    // read bytes into array or pass data into some objects (Image.FromStream)
    // and so on.
    // Example:
    //   Stream bitmapStream = resourcer.GetResourceStream("icon3.bmp");
    public Stream GetResourceStream(string resourceFileName)
    {
      string resFullyQualifiedName = GetResourceFullName(resourceFileName);
      if (resFullyQualifiedName == null)
        throw new Exception("Can not find " + resourceFileName + " resource in container file");

      // return stream
      return asm.GetManifestResourceStream(resFullyQualifiedName);
    }

    // Extracts resource from container file and saves it under the resource file name,
    // relative to the current directory. The method is useful when 3rd party code
    // requires a physical file, not a stream.
    // Example:
    //   resourcer.ExtractAndSaveToFile("large_sound_file.mp3");
    public void ExtractAndSaveToFile(string resourceFileName)
    {
      string resFullyQualifiedName = GetResourceFullName(resourceFileName);
      if (resFullyQualifiedName == null)
        throw new Exception("Can not find " + resourceFileName + " resource in container file");

      // save resource
      Stream iStream = asm.GetManifestResourceStream(resFullyQualifiedName);
      FileStream fStream = new FileStream(resourceFileName, FileMode.Create);
      int buffSize = 1024;
      Byte[] buff = new Byte[buffSize];
      int bytesRead;
      using (iStream)
      using (fStream)
      do
      {
        bytesRead = iStream.Read(buff, 0, buffSize);
        fStream.Write(buff, 0, bytesRead);
      } while (bytesRead != 0);
      fStream.Close();
    }

    // Same as above but you can specify different destination file name.
    public void ExtractAndSaveToFile(string resourceFileName, string destinationFileName)
    {
      string resFullyQualifiedName = GetResourceFullName(resourceFileName);
      if (resFullyQualifiedName == null)
        throw new Exception("Can not find " + resourceFileName + " resource in container file");

      // save resource
      Stream iStream = asm.GetManifestResourceStream(resFullyQualifiedName);
      FileStream fStream = new FileStream(destinationFileName, FileMode.Create);
      int buffSize = 1024;
      Byte[] buff = new Byte[buffSize];
      int bytesRead;
      using (iStream)
      using (fStream)
      do
      {
        bytesRead = iStream.Read(buff, 0, buffSize);
        fStream.Write(buff, 0, bytesRead);
      } while (bytesRead != 0);
      fStream.Close();
    }

    // Get full name of resource inside the assembly.
    // The full name contains namespace, resources path and file name, so the
    // first manifest resource name ending with the given name is returned,
    // or null if none matches. The comparison is case-sensitive.
    private string GetResourceFullName(string resName)
    {
      string[] resNames = asm.GetManifestResourceNames();

      // find embedded resource name, for example 
      // MyCompany.MyTool.Resources.Images.icon3.ico
      // from resource name icon3.ico
      string resFullyQualifiedName = null;
      foreach (string resName1 in resNames)
        if (resName1.EndsWith(resName))
        {
          resFullyQualifiedName = resName1;
          break;
        }
      return resFullyQualifiedName;
    }
  }

}
