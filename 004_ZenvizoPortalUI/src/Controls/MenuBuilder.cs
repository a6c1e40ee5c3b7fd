/*
 * Collects menu sections for one kind of menu and renders them as a single XML fragment. The
 * constructor picks the page group id from the site configuration based on the menu type. The
 * AddSection overloads append sections and return the builder so calls can be chained. OuterXml
 * wraps each section's own XML inside toc and pageGroup elements that carry that id.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zenvizo.Portal.UI.Controls
{
    /// <summary>
    /// Menu Builder ...
    /// </summary>
    public class MenuBuilder : List<MenuSection>
    {
        #region Attibuts

        /// <summary>
        /// Assigned only in the constructor, so a builder keeps the group id of the menu type it
        /// was created with.
        /// </summary>
        string guid;
        MenuType menuType;

        #endregion

        #region Constructeur

        /// <summary>
        /// Construteur
        /// </summary>
        public MenuBuilder(MenuType menuType)
        {
            this.menuType = menuType;

            // Each of the five supported menu types reads its own group setting; any other value,
            // such as an undefined enum cast, throws, so a constructed builder always has one of
            // these types.
            switch ( this.menuType )
            {
                case MenuType.TopMenu:
                    guid = Configuration.GlobalConfiguration.SiteConfiguration.TopGroup;
                    break;
                case MenuType.ToolbarMenu :
                    guid = Configuration.GlobalConfiguration.SiteConfiguration.ToolbarGroup;
                    break;
                case MenuType.NavigationMenu :
                    guid = Configuration.GlobalConfiguration.SiteConfiguration.MenuGroup;
                    break;
                case MenuType.FooterMenu :
                    guid = Configuration.GlobalConfiguration.SiteConfiguration.FooterGroup;
                    break;
                case MenuType.BottomFooterMenu :
                    guid = Configuration.GlobalConfiguration.SiteConfiguration.BottomFooterGroup;
                    break;
                default :
                    throw new Exception("Type de menu non supporté : " + menuType.ToString());
            }
        }

        #endregion

        #region Accesseurs

        /// <summary>
        /// GUID du menu
        /// </summary>
        public string Guid
        {
            get { return guid; }
        }

        /// <summary>
        /// Type de menu
        /// </summary>
        public MenuType MenuType
        {
            get { return menuType; }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Ajoute une section
        /// </summary>
        public MenuBuilder AddSection(MenuSection section)
        {
            this.Add(section);
            return this;
        }

        /// <summary>
        /// Ajoute une section
        /// </summary>
        public MenuBuilder AddSection(string name)
        {
            // Sets the name before adding, for example new
            // MenuBuilder(MenuType.TopMenu).AddSection("Home").AddSection() gives a named section
            // followed by an unnamed one.
            MenuSection section = new MenuSection();
            section.Name = name;
            this.Add(section);
            return this;
        }

        /// <summary>
        /// Ajoute une section
        /// </summary>
        public MenuBuilder AddSection()
        {
            this.Add(new MenuSection());
            return this;
        }

        /// <summary>
        /// Code XML du Menu
        /// </summary>
        public string OuterXml
        {
            get 
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("<toc><pageGroup guid=\"{0}\">", guid);

                // Sections are written in insertion order; with no sections the result is the toc
                // and pageGroup elements with nothing inside.
                foreach (MenuSection section in this)
                    sb.Append(section.OuterXml);

                sb.Append("</pageGroup></toc>");

                return sb.ToString();
            }
        }

        #endregion
    }
}
