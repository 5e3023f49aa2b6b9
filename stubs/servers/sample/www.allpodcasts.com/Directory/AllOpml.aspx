<?xml version="1.0" encoding="utf-8"?>
<opml version="1.1">
  <head>
    <title>All podcasts</title>
  </head>
  <body>
    <outline title="News">
      <outline title="Morning News" type="link" xmlUrl="http://feeds.example/news.xml" />
      <outline title="Local">
        <outline title="City Hall Weekly" type="link" xmlUrl="http://feeds.example/cityhall.xml" />
      </outline>
    </outline>
    <outline title="Science">
      <outline title="Tech Talk" type="link" xmlUrl="http://feeds.example/techtalk.xml" />
    </outline>
  </body>
</opml>
