<h2><%# Eval("ArticleTitle") %></h2>
