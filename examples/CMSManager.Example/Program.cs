/*
 * Command-line demo whose only input is an optional document path. It calls Save and then Get on
 * that path through the DocumentProxy from ServiceFactory, then prints the template's name, type,
 * description, image size and XML.
 */
using System;
using Zenvizo.ContentManagement.CMSManager.Framework;
using Zenvizo.ContentManagement.CMSManager.Services;
using Zenvizo.ContentManagement.CMSManager.Templates;

// Saves a content document through the document service, reads it back, and shows GenericTemplate.
public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument, the document is saved under "welcome.xml".
        string path = args.Length > 0 ? args[0] : "welcome.xml";
        DocumentProxy documents = ServiceFactory.CreateDocumentService();
        // The sample holds a title meta in head and one section with one paragraph in the body.
        documents.Save(path, "<content type=\"GenericContent\"><head><meta name=\"title\" content=\"Welcome\"/></head><body><fullModule><section><para>Hello</para></section></fullModule></body></content>");
        Console.WriteLine("Saved {0}:\n{1}", path, documents.Get(path));

        Template template = Template.GenericTemplate;
        Console.WriteLine("Template {0} ({1}): {2}, image {3}x{4}\n{5}", template.Name, template.Type,
            template.Description, template.Image.Width, template.Image.Height, template.Xml);
    }
}
